/*
 * Moves the hen toward its current target while the animation marks it as flying. An animation
 * event named "Flying" turns flight on when intParam is 1 and off for any other value. Each update
 * in flight shifts the hen along the straight line to the target.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_GiantHenStomp : CombatMoveScript
    {
        public float AnticipationTime = 0.5f;

        private MovementData targetMovementData;
        private bool isFlying;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            // Caches the target's MovementData, which only GetPlayerFuturePosition reads.
            targetMovementData = state.CurrentTarget.GetComponent<MovementData>();
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName == "Flying")
            {
                isFlying = intParam == 1;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (isFlying)
                HandleFlying();
        }

        private void HandleFlying()
        {
            var playerFuturePos = state.CurrentTarget.transform.position;
            var currentPos = sourceEntity.transform.position;

            // Within 0.2 by this distance measure the hen stops moving and holds its place near
            // the target.
            var distance = DorvinoMath.IsometricDistanceHack(playerFuturePos, currentPos);
            if (distance < 0.2f)
                return;

            var toTarget = (playerFuturePos - currentPos).normalized;
            // Step length is CurrentCurve.Scale times the frame's game time; e.g. a scale of 6
            // over 0.02 s moves 0.12 units.
            var additionalSpeed = movementData.CurrentCurve.Scale * toTarget * DorvinoTime.GetElapsedGameTime(sourceEntity);

            sourceEntity.transform.position += additionalSpeed;
        }

        /// <summary>
        /// Predicts the target's position AnticipationTime seconds ahead: its facing direction
        /// times the magnitude of DesiredSpeed times AnticipationTime, added to its position. With
        /// speed 4 and 0.5 s, that is 2 units ahead.
        /// </summary>
        private Vector3 GetPlayerFuturePosition()
        {
            var toPlayer = new Vector3()
            {
                x = targetMovementData.Facing.x,
                y = targetMovementData.Facing.y,
                z = state.CurrentTarget.transform.position.z
            };

            var playerAnticipationVelocity = toPlayer.normalized * targetMovementData.DesiredSpeed.magnitude * AnticipationTime;

            return state.CurrentTarget.transform.position + playerAnticipationVelocity;
        }
    }
}
