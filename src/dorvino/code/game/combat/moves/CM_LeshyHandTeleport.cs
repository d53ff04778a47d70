/*
 * Moves a hand entity to a random spot near the current target. When the "disappear" animation
 * completes, the hand's collision detector and pathfinder collider are switched off and the
 * pathfinding grid is refreshed. A coroutine then waits one second, posts the new position,
 * switches both colliders back on, refreshes the grid again and plays "spawn". The two behaviour
 * fields are set at the animation event and read later by the coroutine, so each branch runs only
 * for the behaviour type the entity carries.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyHandTeleport : CombatMoveScript
    {
        public LayerMask CollisionLayer;
        public LayerMask TargetLayer;

        protected Collider2D[] hits;

        /// <summary>
        /// Assigned on each "disappear" completion. It is null when the entity lacks this
        /// component, which makes the matching branch in the coroutine skip.
        /// </summary>
        private LeshyHand_L3_Behaviour corruptedLeshyBehaviour_L3;
        private LeshyHand_L2_Behaviour corruptedLeshyBehaviour_L2;
        public CM_LeshyHandTeleport()
        {
        }
        public override void GetReferences()
        {
            base.GetReferences();
            this.hits = new Collider2D[10];
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "disappear" && eventName == "Complete")
            {
                corruptedLeshyBehaviour_L2 = sourceEntity.GetComponent<LeshyHand_L2_Behaviour>();
                if (corruptedLeshyBehaviour_L2)
                {
                    corruptedLeshyBehaviour_L2.CollisionDetector.enabled = false;
                    corruptedLeshyBehaviour_L2.PathfinderCollider.enabled = false;
                    corruptedLeshyBehaviour_L2.UpdatepathfindingGridForLeshyHand();
                }
                corruptedLeshyBehaviour_L3 = sourceEntity.GetComponent<LeshyHand_L3_Behaviour>();
                if (corruptedLeshyBehaviour_L3)
                {
                    corruptedLeshyBehaviour_L3.CollisionDetector.enabled = false;
                    corruptedLeshyBehaviour_L3.PathfinderCollider.enabled = false;
                    corruptedLeshyBehaviour_L3.UpdatepathfindingGridForLeshyHand();
                }
                
                // The coroutine reads the behaviour fields assigned above, so they must be set
                // before it starts.
                StartCoroutine(this.TeleportRoutine());
            }
        }

        private IEnumerator TeleportRoutine()
        {
            // The hand stays hidden, with its colliders off, for one second of Unity scaled time.
            yield return new WaitForSeconds(1.0f);

            if (corruptedLeshyBehaviour_L2)
            {
                // Left hands land left of the target, with X between -2.5 and -1.0; other hands
                // land to the right, with X between 1.0 and 3.0. Example: a left hand that rolls X
                // -1.8 and Y 0.4 is sent to target + (-1.8, 0.4).
                float randomXOffset = UnityEngine.Random.Range(corruptedLeshyBehaviour_L2.isLeftHand ? -2.5f : 1.0f, corruptedLeshyBehaviour_L2.isLeftHand ? -1.0f : 3.0f);
                float randomYOffset = UnityEngine.Random.Range(-2.5f, 3.0f);

                Vector2 TargetPos = (Vector2)state.CurrentTarget.transform.position + new Vector2(randomXOffset, randomYOffset);
                // The hand is relocated through a PositionChanged self event rather than by
                // setting its transform directly.
                sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs()
                {
                    Position = TargetPos,
                });
                
                // The colliders are restored only after the position event is posted, and the grid
                // is refreshed again to account for the re-enabled pathfinder collider.
                corruptedLeshyBehaviour_L2.CollisionDetector.enabled = true;
                corruptedLeshyBehaviour_L2.PathfinderCollider.enabled = true;
                corruptedLeshyBehaviour_L2.UpdatepathfindingGridForLeshyHand();

                ChangeEntityAnimation("spawn", false);
            }
            if (corruptedLeshyBehaviour_L3)
            {
                float randomXOffset = UnityEngine.Random.Range(corruptedLeshyBehaviour_L3.isLeftHand ? -2.5f : 1.0f, corruptedLeshyBehaviour_L3.isLeftHand ? -1.0f : 3.0f);
                float randomYOffset = UnityEngine.Random.Range(-2.5f, 3.0f);

                Vector2 TargetPos = (Vector2)state.CurrentTarget.transform.position + new Vector2(randomXOffset, randomYOffset);
                sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs()
                {
                    Position = TargetPos,
                });

                corruptedLeshyBehaviour_L3.CollisionDetector.enabled = true;
                corruptedLeshyBehaviour_L3.PathfinderCollider.enabled = true;
                corruptedLeshyBehaviour_L3.UpdatepathfindingGridForLeshyHand();

                ChangeEntityAnimation("spawn", false);
            }
        }
    }
}
