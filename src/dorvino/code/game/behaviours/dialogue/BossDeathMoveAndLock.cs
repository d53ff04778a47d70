/*
 * Extends the player move-and-lock step so a defeated boss is also brought into place for a
 * dialogue. TransitionToDialogueMode moves the boss either by a jump-and-land animation or by a
 * timed run. BossMovementEnded then plays the death animation, turns the boss toward the scene and
 * shuts down its movement, pathfinding and colliders. OnBossEvents follows the boss's animation
 * completions through land, death, yield loop and yield failure. Once the inherited camera and
 * zaldezo flags and bossFinishedIntro are all true, the setup event is raised with the player
 * entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using Object = UnityEngine.Object;

namespace dorvino.code.game.behaviours.dialogue
{
    class BossDeathMoveAndLock : PlayerMoveAndLock
    {              
        public delegate void FinishedBossDialogueSetupEventHandler(dorvino.code.engine.Entity playerEntity);
        /// <summary>
        /// Raised every time UpdateIntroStatus runs with all three flags set, not only the first
        /// time.
        /// </summary>
        public event FinishedBossDialogueSetupEventHandler OnFinishedBossDialogueSetupEvent;


        [Header("Locations")]
        public GameObject ZaldezoFinalLocation;
        public GameObject BossFinalLocation;
        public GameObject SceneCenter;


        [Header("Animations")]
        public string JumpAnimation;
        public string LandAnimation;
        public string RunAnimation;
        public string DeathAnimation;
        public string YieldAnimationLoop;

        public string YieldFailure;
        public string YieldFailureNoBlood;

      
        [Header("Facing")]
        public bool SetFacing;
        public Vector2 DesiredFacing;

        private const string UniqueName = "BossDeathDialogueEncounter";

        private SkeletonAnimation currentBossSkeleton;
        private dorvino.code.engine.Entity bossEntity;
        protected bool bossFinishedIntro = false;

        /// <summary>
        /// Subscribes to the boss's events before changing its animation. A movement type other
        /// than Jump or Run starts no movement, so bossFinishedIntro stays false and this path does
        /// not raise the setup event.
        /// </summary>
        public void TransitionToDialogueMode(dorvino.code.engine.Entity playerEntity, dorvino.code.engine.Entity currentBossEntity, BossMovementType movementType, Action callback = null)
        {
            this.playerEntity = playerEntity;
            TransitionToDialogueMode(playerEntity, callback);

            playerEntity = Globals.Instance.CurentGameState.Players[0].Entity;
            bossEntity = currentBossEntity;

            bossEntity.RegisterForEvents(OnBossEvents);

            if (movementType == BossMovementType.Jump)
            {
                // The jump path continues in OnBossEvents, where its Complete teleports the boss
                // and starts LandAnimation.
                DorvinoEventsHelper.ChangeAnimation(bossEntity, JumpAnimation);
            }
            else if (movementType == BossMovementType.Run)
            {
                DorvinoEventsHelper.ChangeAnimation(bossEntity, RunAnimation , true);
                BossRunToLocation();
            }
        }
        private void BossRunToLocation()
        {
            StartCoroutine(BossTranslation(BossFinalLocation.transform.position));
        }

        /// <summary>
        /// Steers the boss toward targetPos through its movement components instead of moving the
        /// transform directly; the collider is made a trigger and AutoAvoid is turned off, so the
        /// boss travels in a straight line without being blocked.
        /// </summary>
        protected IEnumerator BossTranslation(Vector2 targetPos)
        {
            var collider =bossEntity.GetComponent<Collider2D>();
            collider.isTrigger = true;

            var movementData = bossEntity.GetComponent<MovementData>();
            movementData.enabled = true;


            var moveBehaviour = bossEntity.GetComponent<MoveBehaviour>();
            moveBehaviour.enabled = true;


            var diff = targetPos - (Vector2)bossEntity.transform.position;

            moveBehaviour.AutoAvoid = false;

            // The loop ends within 0.2 units of the target or after 3 seconds of Time.deltaTime; a
            // boss still 5 units away at the time limit is snapped there by ForceSetPosition
            // below.
            float timeLimit = 3f;
            while (diff.magnitude > .2f)
            {

                // Input and facing are set again each frame because diff is recomputed from the
                // boss's new position.
                movementData.AnimationTranslationFlag = 1f;

                movementData.ForceFacing(diff.normalized);

                movementData.InputDirection = diff.normalized;

                diff = targetPos - (Vector2)bossEntity.transform.position;

                timeLimit -= Time.deltaTime;
                if (timeLimit < 0f ) break;

                yield return null;
            }

            movementData.InputDirection = Vector2.zero;
            movementData.ForceSetPosition(targetPos);
            // Trigger mode and AutoAvoid are restored only after the snap, before the shared
            // end-of-movement steps.
            collider.isTrigger = false;


            moveBehaviour.AutoAvoid = true;

            BossMovementEnded();

            UpdateIntroStatus();
        }

        private void OnBossEvents(uint eventId, dorvino.code.engine.DorvinoEventArgs eventArgs)
        {
            if (eventId == dorvino.code.engine.DorvinoEvents.AnimationEvent)
            {
                var animationEventArgs = eventArgs as dorvino.code.engine.AnimationEventArgs;
                if (string.IsNullOrEmpty(animationEventArgs.AnimationName))
                {
                    return;
                }

                if (animationEventArgs.AnimationName == JumpAnimation && animationEventArgs.AnimationEvent == "Complete")
                {
                    // Placed directly on the final location, with no travel, before the land
                    // animation plays.
                    bossEntity.transform.position = BossFinalLocation.transform.position;

                    DorvinoEventsHelper.ChangeAnimation(bossEntity, LandAnimation);
                }

                if (animationEventArgs.AnimationName == LandAnimation && animationEventArgs.AnimationEvent == "Complete")
                {
                    BossMovementEnded();

                    UpdateIntroStatus();
                }

                if (animationEventArgs.AnimationName == DeathAnimation && animationEventArgs.AnimationEvent == "Complete")
                {                    
                    DorvinoEventsHelper.ChangeAnimation(bossEntity, YieldAnimationLoop,true);                    
                }

                // Either failure variant reaching Complete turns on the death component's corpse
                // colliders, if it has any.
                if (animationEventArgs.AnimationName == YieldFailure ||animationEventArgs.AnimationName == YieldFailureNoBlood )
                {
                    if(animationEventArgs.AnimationEvent == "Complete")
                    {
                        var death = bossEntity.GetComponent<EntityDeath>();
                        if (death.CorpseColliders)
                        {
                            death.CorpseColliders.SetActive(true);                            
                        }
                    }

                }

            }

        }
        /// <summary>
        /// Shared end of both movement paths. It marks the boss ready, so it has to run before
        /// UpdateIntroStatus.
        /// </summary>
        private void BossMovementEnded()
        {            
            DorvinoEventsHelper.ChangeAnimation(bossEntity, DeathAnimation);
            bossFinishedIntro = true;

            var movement = bossEntity.GetComponent<MovementData>();
            if (movement)
            {
                // Faces along x toward the scene center: a boss at x -3 with the center at 0 gets
                // (1, 0). Mathf.Sign returns 1 for 0, so a boss exactly at the center faces right.
                // SetFacing replaces this with the inspector value.
                Vector2 DesiredFacing = new Vector2(1f,0f) * Mathf.Sign((sceneCenter.transform.position.x - bossEntity.transform.position.x ));
                if (SetFacing )
                {
                    DesiredFacing = this.DesiredFacing;
                }
                movement.ForceFacing(DesiredFacing);
                // Stopping, clearing input and resetting desired speed leave the boss standing
                // still.
                movement.StopMovement();
                movement.InputDirection = Vector2.zero;
                movement.ResetDesiredSpeed();
            }

            var pathfinder = bossEntity.GetComponent<PathfinderBehaviour>();
            if (pathfinder)
            {
                pathfinder.enabled = false;
            }
            RemoveBossFromQuadTree();
        }

        protected override void UpdateIntroStatus()
        {
            if (cameraFinshedIntro && zaldezoFinishedIntro && bossFinishedIntro )
            {
                if (OnFinishedBossDialogueSetupEvent != null)
                {
                    OnFinishedBossDialogueSetupEvent(playerEntity);
                }
            }
        }

        /// <summary>
        /// Turns off the boss's colliders and movement through its entity; it is public, so it can
        /// also be called from outside this class.
        /// </summary>
        public void RemoveBossFromQuadTree()
        {
            bossEntity.CollidersEnable(false);
            bossEntity.MovementEnable(false);
        }
    }
}
