/*
 * Summons dancing weapons around the caster. After StartAnimation completes, the move plays
 * LoopAnimation. On the configured AnimationEvent it starts SpawnRoutine and switches to
 * EndAnimation. SpawnRoutine picks one free spot per entry of DancingWeapons, shows a puff at each
 * spot, waits 0.4 seconds, then spawns each weapon at its spot and hands it to the caster's
 * KoscheiBehaviour.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using static dorvino.code.game.Strings;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_KoscheiSpawnWeapons : CombatMoveScript
    {
        public string StartAnimation;
        public string LoopAnimation;
        public string EndAnimation;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;

        public GameObject VFXPuff;

        public LayerMask CollisionLayer;
        /// <summary>
        /// Prefabs to spawn, one per entry; the entry at index i is paired with the i-th chosen
        /// location.
        /// </summary>
        public List<GameObject> DancingWeapons;

        /// <summary>
        /// Kept between casts and cleared at the start of each routine instead of being
        /// reallocated.
        /// </summary>
        private List<Vector2> weaponSpawnLocations;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == StartAnimation)
            {
                if (eventName == "Complete")
                {
                    ChangeEntityAnimation(LoopAnimation, false);
                }
            }
            if (animationName == LoopAnimation)
            {
                if (eventName == AnimationEvent)
                {
                    // The coroutine is started by name, so renaming SpawnRoutine breaks this call
                    // without a compile error.
                    StartCoroutine("SpawnRoutine");
                    ChangeEntityAnimation(EndAnimation, false);
                }
            }
        }

        private IEnumerator SpawnRoutine()
        {
            if (weaponSpawnLocations == null)
            {
                weaponSpawnLocations = new List<Vector2>();
            }
            else
            {
                weaponSpawnLocations.Clear();
            }

            for (int i = 0; i < DancingWeapons.Count; i++)
            {
                weaponSpawnLocations.Add(GetWeaponSpawnLocation());
            }

            foreach (var vec in weaponSpawnLocations)
            {  
                var puff = ObjectPoolExtensions.Spawn(VFXPuff);
                puff.transform.position = vec;
            }

            // Gives the puffs time to play before the weapons appear at the same spots.
            yield return new WaitForSeconds(0.4f);

            for (int i = 0; i < DancingWeapons.Count; i++)
            {
                GameObject go = ObjectPoolExtensions.Spawn(DancingWeapons[i]);
                go.transform.position = weaponSpawnLocations[i];
                // The caster must carry KoscheiBehaviour; it is looked up again for every weapon.
                sourceEntity.GetComponent<KoscheiBehaviour>().AddDancingWeapon(go);
            }
        }

        private Vector2 GetWeaponSpawnLocation()
        {
            int attempts = 0;

            DorvinoRoom room = GetCurrentRoom();
            // Without an enclosing room, the search is centred on the caster instead of the room
            // centre.
            Vector2 center = room == null ? sourceEntity.transform.position : room.transform.position;

            // Tries at most 10 points, each the centre plus an offset from
            // DorvinoMath.RandomOnUnitCircle2(3f). A point is accepted only if no collider on
            // CollisionLayer lies within 0.5 units of it.
            while (attempts < 10)
            {
                attempts++;

                // Pick a random point around the center
                Vector2 location = center + DorvinoMath.RandomOnUnitCircle2(3f);

                //check whether the point is OK or not
                Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(location, 0.5f, CollisionLayer);

                // If empty place, return it
                if (collider2Ds.Length == 0)
                {
                    return location;
                }
            }
            // After 10 blocked tries the weapon falls back to the caster's own position, so
            // several weapons can end up on that same spot.
            return sourceEntity.transform.position;
        }

        private DorvinoRoom GetCurrentRoom()
        {
            Transform current = sourceEntity.transform.parent;
            while (current != null)
            {
                var room = current.GetComponent<DorvinoRoom>();
                if (room)
                {
                    return room;
                }

                current = current.parent;
            }

            return null;
        }
    }
}
