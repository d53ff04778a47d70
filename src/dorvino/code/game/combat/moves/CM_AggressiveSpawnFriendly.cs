/*
 * Summons allies for the caster. On the configured animation event it starts SpawnCounts
 * coroutines, and each one finds a free point near the enclosing room's position (or the
 * caster's), plays an optional puff, and after a short delay spawns a random prefab from Friends.
 * Each ally's KillAfterTime duration and FriendlyBuff lifetime share one value, which can be
 * extended by the player's aggressive reputation. The buff's Leader is set to the caster.
 * GetCurrentRoom supplies the anchor that GetSpawnLocation searches around.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.buffs.passives;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using static dorvino.code.game.Strings;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_AggressiveSpawnFriendly : CombatMoveScript
    {
        public int SpawnCounts = 2;
        public GameObject VFXPuff;
        public GameObject[] Friends;
        public Buff FriendlyBuff;

        public float Lifetime;
        public float MaxLifetime = 30f;
        public bool ApplyAggressiveBonus = true;
        public float AggressiveDurationIncrement = 1;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        public LayerMask CollisionLayer;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if(eventName != AnimationEvent)
            {
                return;
            }

            for (int i = 0; i < SpawnCounts; ++i)
            {
                // Each coroutine runs on its own and picks its own point, so allies can land
                // apart. The point is chosen before the 0.2 second wait and is not checked again
                // at spawn time.
                StartCoroutine("SpawnFriend");
            }
        }

        IEnumerator SpawnFriend()
        {
            Vector2 spawnPosition = GetSpawnLocation();
            if (VFXPuff)
            {
                GameObject vfx =  VFXPuff.Spawn(spawnPosition);
                vfx.transform.localScale = new Vector3(.5f, .5f, 1);
            }

            // Friends must be non-empty. Random.Range with int bounds excludes the upper bound, so
            // every index from 0 to Length-1 can be picked.
            GameObject randomUnit =  Friends[Random.Range(0, Friends.Length)];
            yield return new WaitForSeconds(.2f);

            GameObject unit = randomUnit.Spawn(spawnPosition);
            ReputationEntry reputation =  DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("aggressive");
            float extraTime =  reputation.Value * AggressiveDurationIncrement;

            // Example: Lifetime 10, increment 1 and reputation 25 give 35, clamped to MaxLifetime
            // 30. With ApplyAggressiveBonus off the duration stays 10.
            float duration  = ApplyAggressiveBonus ? Mathf.Clamp(Lifetime + extraTime, Lifetime, MaxLifetime) : Lifetime;
            // A Lifetime of zero or less leaves the prefab's own KillAfterTime duration alone, but
            // the buff below still receives this duration.
            if(Lifetime > 0)
            {
                var killAfterTime = unit.GetComponent<behaviours.KillAfterTime>();
                if(killAfterTime)
                {
                    killAfterTime.Duration = duration;
                }
            }

            if (FriendlyBuff)
            {
                var buffHolder = unit.GetComponent<BuffHolder>();
                buffHolder.AddAndCustomizeBuff((FriendlyBuff), (buff) =>
                {
                    FriendlyBuff friendlyBuff = buff.GetComponent<FriendlyBuff>();
                    friendlyBuff.Leader = sourceEntity;
                    buff.Lifetime = duration;
                });
            }

        }

        Vector2 GetSpawnLocation()
        {
            int numTries = 0;
            DorvinoRoom dorvinoRoom = GetCurrentRoom();
            Vector2 loc = dorvinoRoom != null ? dorvinoRoom.transform.position : sourceEntity.transform.position;
            // Tries up to ten random points from DorvinoMath.RandomOnUnitCircle2, offset from the
            // anchor, and accepts the first point whose 0.5-radius overlap finds nothing on
            // CollisionLayer. If all ten are blocked, the caster's own position is used.
            while (numTries < 10)
            {
                numTries++;

                Vector2 positionInCircle = DorvinoMath.RandomOnUnitCircle2(3) + loc;
                Collider2D[] hits = Physics2D.OverlapCircleAll(positionInCircle, .5f, CollisionLayer);
                if (hits.Length == 0)
                {
                    return positionInCircle;
                }

            }

            return sourceEntity.transform.position;

        }

        /// <summary>
        /// Walks up the parent chain of the caster to find the nearest DorvinoRoom. Returns null when
        /// there is none.
        /// </summary>
        DorvinoRoom GetCurrentRoom()
        {
            var curTransform = sourceEntity.transform.parent;
            while (curTransform != null)
            {
                DorvinoRoom dorvinoRoom = curTransform.GetComponent<DorvinoRoom>();
                if(dorvinoRoom)
                {
                    return dorvinoRoom;
                }
                curTransform = curTransform.parent;
            }
            return null;

        }

    }
}
