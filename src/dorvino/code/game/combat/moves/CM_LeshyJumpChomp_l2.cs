/*
 * When the no-hands self-burrow animation completes, moves the entity to a point predicted ahead
 * of the current target, or to its own position if there is no target. The point is scattered
 * randomly inside a circle of radius RandomOffsetInsideCircle, and then the burrow end animation
 * plays.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;

namespace dorvino.code.game.combat.moves
{ 
    public class CM_LeshyJumpChomp_L2 : CombatMoveScript
    {

        public float AnticipationTime;
        public float RandomOffsetInsideCircle=2.0f;
        public CM_LeshyJumpChomp_L2()
        {
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "L2_self_burrow_no_hands" && eventName == "Complete")
            {
                Vector2 teleportPos = state.CurrentTarget == null ? (Vector2)this.sourceEntity.transform.position : GetFuturePlayerPos();
                // insideUnitCircle scaled by the default 2.0 puts the landing point anywhere
                // within 2 units of the predicted point.
                Vector2 randomTeleportPos = teleportPos + UnityEngine.Random.insideUnitCircle * RandomOffsetInsideCircle;
                this.sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs()
                {
                    Position = randomTeleportPos
                });
                ChangeEntityAnimation("L2_self_burrow_no_hands_end", false);
            }
        }

        private Vector2 GetFuturePlayerPos()
        {
            if (state.CurrentTarget == null)
            {
                return this.sourceEntity.transform.position;
            }
            MovementData playerMovement = state.CurrentTarget.GetComponent<MovementData>();

            Vector3 playerFacing = new Vector3(playerMovement.Facing.x, playerMovement.Facing.y, state.CurrentTarget.position.z);

            // The prediction is position + normalized facing × desired speed magnitude ×
            // AnticipationTime. Example: facing (1,0), speed 4, anticipation 0.5 and Z 0 give a
            // point 2 units to the right of the target.
            Vector2 futurePlayerPos = state.CurrentTarget.position + playerFacing.normalized * playerMovement.DesiredSpeed.magnitude * this.AnticipationTime;
            return futurePlayerPos;
        }
    }
}
