/*
 * After "tendril_lash_start" completes, loops the lash animation and spawns a Tendril prefab near
 * the current target every TimeBetweenAttacks seconds of game time. After AttackCounts spawns, it
 * stops and plays the end animation. Each spawn point is sampled around the target until a
 * candidate has no CollisionLayer collider within 1 unit.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using Random = System.Random;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshySmallSpawnTendrils : CombatMoveScript
    {
        public GameObject Tendril;
        public LayerMask CollisionLayer;

        public int AttackCounts = 3;

        public float TimeBetweenAttacks = 1.0f;
        private bool startTendrils;
        private int currentAttackCount = 0;
        private float timelapse = 0;
        public CM_LeshySmallSpawnTendrils()
        {

        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (startTendrils && sourceEntity)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);

                if (timelapse >= TimeBetweenAttacks)
                {
                    // The timer resets to zero rather than subtracting the interval, so any
                    // overshoot within a frame is dropped.
                    timelapse = 0;

                    currentAttackCount++;

                    // The coroutine is started by name, and the spawn happens in its first step,
                    // before the yield.
                    StartCoroutine("SpawnRoutine");

                    // Example: with AttackCounts 3 and an interval of 1, spawns come at about 1, 2
                    // and 3 seconds into the loop, and the third one also triggers the end
                    // animation.
                    if (currentAttackCount >= AttackCounts)
                    {
                        startTendrils = false;
                        ChangeEntityAnimation("tendril_lash_end", false);
                    }
                }
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "tendril_lash_start" && eventName == "Complete")
            {
                startTendrils = true;
                currentAttackCount = 0;
                timelapse = 0;
                this.ChangeEntityAnimation("tendril_lash_loop", true);
            }
        }

        private Vector2 GetSpawnLocation()
        {
            // Makes up to 10 attempts. Each attempt re-reads the target position, or this entity's
            // position when there is no target, and offsets it with RandomOnUnitCircle2 at radius
            // 1.
            for (int i = 0; i < 10; ++i)
            {
                Vector2 pos = state.CurrentTarget != null ? state.CurrentTarget.position : this.sourceEntity.transform.position;
                
                Vector2 randomPos = pos + DorvinoMath.RandomOnUnitCircle2(1.0f);
                Collider2D[] colliders = Physics2D.OverlapCircleAll(randomPos, 1.0f ,this.CollisionLayer.value);
                if (colliders.Length == 0)
                    return randomPos;
            }

            // If all 10 candidates overlap CollisionLayer, the tendril spawns at this entity's
            // position.
            return this.sourceEntity.transform.position;
        }

        private IEnumerator SpawnRoutine()
        {
            Vector2 spawnPos = GetSpawnLocation();

            GameObject tendrilGO = this.Tendril.Spawn();
            tendrilGO.transform.position = spawnPos;
            // Parenting to the entity's parent keeps the tendril in the same hierarchy without
            // attaching it to the entity.
            tendrilGO.transform.SetParent(this.sourceEntity.transform.parent);
            yield return null;
        }
    }
}
