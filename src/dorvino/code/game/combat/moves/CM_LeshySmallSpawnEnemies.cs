/*
 * Runs a shield phase for the entity. When "raise_shield_start" completes, it loops the shield
 * animation, activates the shield collider and sets GodMode. At that animation's "Peak", it shakes
 * the camera and force-kills up to NoOfSpawns live hatching pods within HathingPodSearchRadius,
 * pointing each at this entity. Once 2 seconds of game time have passed since the move started,
 * each update processes persistent EntityKilled events. A kill seen while the entity reports zero
 * minions drops the shield, clears GodMode and plays the end animation. If no pod was found, the
 * end animation plays at once and kill handling is skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshySmallSpawnEnemies: CombatMoveScript
    {
        protected Collider2D[] hits;
        public LayerMask EnemyCollisionLayer;

        public int NoOfSpawns = 3;
        public float HathingPodSearchRadius = 5.0f;
        private List<CharacterStats> MinionsRoot;

        private const string UniqueName = "CM_LeshySmallSpawnEnemies";
        private DorvinoBusSystem.FrameEventCallback OnEntityKilled_cb;
        private SmallLeshyBehaviour smallLeshyBehaviour;
        private CharacterStats leshyStats;
        private float timelapse=0;
        /// <summary>
        /// Kill events go unprocessed during the first 2 seconds of game time after the move
        /// starts.
        /// </summary>
        private float timeUntilListeningToKillings = 2.0f;
        /// <summary>
        /// Set when the Peak search found no pod; while true, OnEntityKilled does nothing.
        /// </summary>
        private bool endingCM;

        public CM_LeshySmallSpawnEnemies()
        {
        }
        public override void GetReferences()
        {
            base.GetReferences();
            this.OnEntityKilled_cb = new DorvinoBusSystem.FrameEventCallback(this.OnEntityKilled);
            this.hits = new Collider2D[10];
            this.MinionsRoot = new List<CharacterStats>();
        }

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            this.timelapse = 0;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (sourceEntity)
                timelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);
            if (timelapse >= timeUntilListeningToKillings)
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, CM_LeshySmallSpawnEnemies.UniqueName, this.OnEntityKilled_cb);
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {

            if (animationName == "raise_shield_start" && eventName == "Complete")
            {
                this.ChangeEntityAnimation("raise_shield_loop", true);
                this.smallLeshyBehaviour = sourceEntity.GetComponent<SmallLeshyBehaviour>();
                this.smallLeshyBehaviour.RaisedShieldCollider.gameObject.SetActive(true);

                this.leshyStats = sourceEntity.GetComponent<CharacterStats>();
                this.leshyStats.GodMode = true;
            }

            if (animationName == "raise_shield_start" && eventName == "Peak")
            {
                // Cleared at every Peak, so an earlier empty search does not block kill handling
                // now.
                this.endingCM = false;
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeCameraCustom, new CameraShakeEventArgs()
                {
                    Type = ShakeType.Large
                });

                // Results go into the 10-slot buffer, so at most 10 overlapping colliders are
                // examined.
                int hitCount = Physics2D.OverlapCircleNonAlloc(this.sourceEntity.transform.position, this.HathingPodSearchRadius, this.hits, this.EnemyCollisionLayer.value);

                int noOfSpawns = 0;

                for (int i = 0; i < hitCount; i++)
                {
                    Collider2D hit = this.hits[i];
                    if (hit != null)
                    {
                        Entity killEntity = hit.GetComponent<Entity>();

                        if (!killEntity.IsDead && killEntity.HasTag("leshy_hatching_pod"))
                        {
                            HatchingPodBehaviour hatchingPodBehaviour = killEntity.GetComponent<HatchingPodBehaviour>();
                            // The spawn flag is raised only for the ForceKillEnemy call and
                            // lowered right after it.
                            hatchingPodBehaviour.SpawnMinionsOnKilled = true;
                            this.smallLeshyBehaviour = sourceEntity.GetComponent<SmallLeshyBehaviour>();
                            hatchingPodBehaviour.SmallLeshyTarget = this.smallLeshyBehaviour;
                            CharacterStats charStats=killEntity.GetComponent<CharacterStats>();
                            charStats.ForceKillEnemy();
                            hatchingPodBehaviour.SpawnMinionsOnKilled = false;
                            noOfSpawns++;
                            // Stops once NoOfSpawns pods are killed. Example: with 3, a fourth
                            // live pod in range is left alone.
                            if (noOfSpawns >= this.NoOfSpawns)
                            {
                                return;
                            }
                        }
                    }
                }
                // With no pod found, the shield-end animation plays immediately and endingCM
                // blocks the kill-driven shield drop.
                if (noOfSpawns == 0)
                {
                    endingCM = true;
                    base.ChangeEntityAnimation("raise_shield_end", false);
                }

            }
        }

        private void OnEntityKilled(DorvinoEventArgs eventArgs)
        {

            EntityKilledEventArgs realEvent = eventArgs as EntityKilledEventArgs;

            if (!endingCM)
            {
                // Any kill event qualifies, not only minion kills; what matters is that the minion
                // count has reached zero.
                if (this.smallLeshyBehaviour && this.smallLeshyBehaviour.GetMinionsCount() == 0)
                {                
                    this.smallLeshyBehaviour.RaisedShieldCollider.gameObject.SetActive(false);
                    base.ChangeEntityAnimation("raise_shield_end", false);

                    this.leshyStats = sourceEntity.GetComponent<CharacterStats>();
                    this.leshyStats.GodMode = false;
                }
            }            
            
        }
    }
}
