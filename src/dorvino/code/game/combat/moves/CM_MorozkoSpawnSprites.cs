/*
 * Spawns a series of frost sprite minions around the caster's room when the configured animation
 * event fires. A coroutine runs FrostSpriteCount times. Each round picks a free location, shows a
 * puff VFX there, waits 0.3 seconds, then spawns the sprite, parents it beside the caster,
 * registers it with MorozkoBehaviour and turns off its XP and loot. Locations are drawn at random
 * inside the room or around its fallback point, and must have no CollisionLayer collider within 3
 * units.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.combat.moves
{
    public class CM_MorozkoSpawnSprites : CombatMoveScript
    {
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public GameObject VFXPuff;
        public GameObject FrostSprite;
        public LayerMask CollisionLayer;
        public int FrostSpriteCount = 5;
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == AnimationEvent)
            {
                // Started by name, so each matching event begins a separate routine; two events
                // give two interleaved spawn sequences.
                StartCoroutine("SpawnRoutine");
            }
        }
        private IEnumerator SpawnRoutine()
        {
            if (FrostSprite != null)
            {
                // Sprites come one after another, 0.3 seconds apart; with the default count of 5
                // the routine takes about 1.5 seconds.
                for (int i = 0; i < FrostSpriteCount; i++)
                {
                    var frostSpriteLocation = GetFrostSpriteSpawnLocation();
                    var vfxGO = VFXPuff.Spawn(frostSpriteLocation);
                    yield return new WaitForSeconds(0.3f);
                    var frostSprite = FrostSprite.Spawn(frostSpriteLocation);
                    // Parented to the caster's parent, so the sprite sits at the same hierarchy
                    // level as the caster, not under it.
                    frostSprite.transform.SetParent(sourceEntity.transform.parent);
                    sourceEntity.GetComponent<MorozkoBehaviour>().AddMinion(frostSprite);
                    // Frost sprites do not give XP
                    var entityDeath = frostSprite.GetComponent<EntityDeath>();
                    if (entityDeath)
                    {
                        entityDeath.AwardXP = false;
                        // DropLoot is cleared together with AwardXP.
                        entityDeath.DropLoot = null;
                    }
                }
            }
        }

        private Vector2 GetFrostSpriteSpawnLocation()
        {
            // Up to ten random tries, each looking up the room again.
            for (int i = 0; i < 10; i++)
            {
                // Assumes the caster sits under a DorvinoRoom; a null room would throw here.
                var room = GetCurrentRoom();
                // With a FallbackForMinionsLocation, the search square is centred there with
                // half-width MinionsLocationRadius; otherwise it is centred on the room with
                // half-extents Size / 2. Example: a 20 by 12 room gives x in -10..10 and y in
                // -6..6.
                Vector2 roomMid = room.FallbackForMinionsLocation != null ? room.FallbackForMinionsLocation.transform.position : room.transform.position;
                var maxX = room.FallbackForMinionsLocation != null ? room.MinionsLocationRadius : room.Size.x / 2f;
                var maxY = room.FallbackForMinionsLocation != null ? room.MinionsLocationRadius : room.Size.y / 2f;

                var x = Random.Range(-maxX, maxX);
                var y = Random.Range(-maxY, maxY);

                var spawnLocation = roomMid + new Vector2(x, y);
                // A candidate is accepted only when no CollisionLayer collider overlaps a 3-unit
                // circle around it.
                var collisions = Physics2D.OverlapCircleAll(spawnLocation, 3f, CollisionLayer);
                if (collisions.Length == 0)
                {
                    return spawnLocation;
                }
            }
            // Fallback is always at least the caster's position
            return sourceEntity.transform.position;
        }
        /// <summary>
        /// Walks up from the caster's parent to the nearest ancestor with a DorvinoRoom, returning
        /// null when there is none.
        /// </summary>
        private DorvinoRoom GetCurrentRoom()
        {
            for (Transform t = sourceEntity.transform.parent; t != null; t = t.parent)
            {
                var room = t.GetComponent<DorvinoRoom>();
                if (room)
                {
                    return room;
                }
            }
            return null;
        }
    }
}
