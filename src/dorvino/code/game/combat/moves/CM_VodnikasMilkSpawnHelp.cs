/*
 * Summons a group of friendly units when the move's animation event fires, by starting SpawnCounts
 * independent coroutines. Each coroutine picks a free spot around the current room, shows a puff
 * and waits 0.2 seconds. It then spawns a random prefab from Friends and customizes it. Lifetime
 * feeds both the unit's KillAfterTime and the friendly buff, and the buff's leader is the entity
 * running this move.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;
using dorvino.code.game.buffs.passives;
using dorvino.code.game.map_generation;
using System.Collections;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.combat.moves
{
    public class CM_VodnikasMilkSpawnHelp : CombatMoveScript
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public GameObject VFXPuff;
        public GameObject[] Friends;
        public int SpawnCounts = 30;
        public float MaxLifetime = 30;
        public Buff FriendlyBuff;
        public float Lifetime;

        public LayerMask CollisionLayer;

        public int CollisionChecksForSpawn = 3;
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName != this.AnimationEvent)
            {
                return;
            }
            // All coroutines start in the same frame and each picks its spot before yielding. The
            // overlap test therefore sees only colliders already present, not the friends being
            // summoned alongside.
            for (int i = 0; i < this.SpawnCounts; i++)
            {
                StartCoroutine("SpawnFriend");
            }
        }

        private IEnumerator SpawnFriend()
        {
            Vector2 spawnPosition = this.GetSpawnLocation();
            if(VFXPuff)
            {
                GameObject particles = VFXPuff.Spawn(spawnPosition);
                particles.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }


            // spawn a random friend
            GameObject randomUnit = this.Friends[Random.Range(0, this.Friends.Length)];

            yield return new WaitForSeconds(0.2f);

            GameObject unit = randomUnit.Spawn(spawnPosition);

            // Apply custom lifetime
            if(this.Lifetime > 0)
            {
                // A zero or negative Lifetime leaves the prefab's own KillAfterTime duration in
                // place.
                KillAfterTime timer = unit.GetComponent<KillAfterTime>();
                if(timer)
                {
                    timer.Duration = this.Lifetime;
                }
            }

            // Apply buff to friendly AI entity
            if (this.FriendlyBuff)
            {
                BuffHolder buffHolder = unit.GetComponent<BuffHolder>();

                // The buff lifetime is set from Lifetime even when it is zero, unlike the timer
                // above, which changes only for positive values.
                buffHolder.AddAndCustomizeBuff(this.FriendlyBuff, (Buff buff) =>
                {
                    FriendlyBuff friendly = buff.GetComponent<FriendlyBuff>();

                    friendly.Leader = this.sourceEntity;
                    buff.Lifetime = this.Lifetime;
                });
            }
        }

        /// <summary>
        /// Tries up to CollisionChecksForSpawn random points offset from the room's position, or
        /// from the source entity's position when no room is found. It returns the first point
        /// whose 0.5-radius circle touches nothing on CollisionLayer. With 3 checks all blocked,
        /// the source entity's own position is used.
        /// </summary>
        private Vector2 GetSpawnLocation()
        {
            int attempts = 0;
            DorvinoRoom room = this.GetCurrentRoom();

            Vector2 roomCenter = room != null ? room.transform.position : this.sourceEntity.transform.position;

            while (attempts < this.CollisionChecksForSpawn)
            {
                attempts++;
                Vector2 spawnPosition = roomCenter + DorvinoMath.RandomOnUnitCircle2(3);

                Collider2D[] collider = Physics2D.OverlapCircleAll(spawnPosition, 0.5f, this.CollisionLayer);

                if (collider.Length == 0)
                {
                    return spawnPosition;
                }
            }

            return this.sourceEntity.transform.position;
        }

        /// <summary>
        /// Walks up the parent chain from the source entity and returns the nearest DorvinoRoom, or
        /// null when none is found.
        /// </summary>
        private DorvinoRoom GetCurrentRoom()
        {
            Transform parent = this.sourceEntity.transform.parent;

            while (parent != null)
            {
                DorvinoRoom room = parent.GetComponent<DorvinoRoom>();
                if (room)
                {
                    return room;
                }

                parent = parent.parent;

            }
            
            return null;
        }
    }
}
