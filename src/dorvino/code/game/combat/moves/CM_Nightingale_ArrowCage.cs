/*
 * Fires a ring of arrows around the target's predicted position once the jump animation completes,
 * then lands the entity on the target. ShootArrow runs as a coroutine and spawns NoOfArrows arrows
 * 0.05 seconds apart. It then waits two seconds and posts PositionChanged with the target's
 * position, or its own position when there is no target. Finally it switches to the "land"
 * animation.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.combat.moves
{
    internal class CM_Nightingale_ArrowCage : CombatMoveScript
    {
        public GameObject ArrowGO;

        public float CageRadius = 3f;
        public float CageTilt = 0.5f;
        public float ArrowPrecision = 0.2f;

        //Constants
        public int NoOfArrows = 10;
        public float AnticipationTime = 0.2f;
        
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "jump" && eventName == "Complete")
            {
                StartCoroutine(ShootArrow());                
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        IEnumerator ShootArrow()
        {
            var angleBetweenPoints = 360f / NoOfArrows;
            // Each pass rotates the previous point by 360/NoOfArrows degrees before spawning. The
            // first arrow therefore sits one step past the +x axis and the last one lands back on
            // it: with 10 arrows they fall at 36°, 72°, … 360°.
            var angle = angleBetweenPoints * Mathf.Deg2Rad;

            var cos = Mathf.Cos(angle);
            var sin = Mathf.Sin(angle);

            var x1 = 0f;
            var y1 = 0f;

            // The target is predicted once, so every arrow in the ring shares the same centre even
            // if the target moves while they spawn.
            var targetPos = GetFuturePlayerPos();

            var currentPoint = new Vector2(CageRadius, 0);

            for (int i = 0; i < NoOfArrows; i++)
            {
                x1 = currentPoint.x * cos - currentPoint.y * sin;
                y1 = currentPoint.y * cos + currentPoint.x * sin;

                float randX = Random.Range(-ArrowPrecision, ArrowPrecision);
                float randY = Random.Range(-ArrowPrecision, ArrowPrecision);

                currentPoint = new Vector2(x1, y1);
                // The vertical offset and its jitter are both scaled by CageTilt, which flattens
                // the circle into an ellipse. With radius 3 and tilt 0.5, the 36° arrow lands
                // about (2.43, 0.88) from the centre before jitter.
                ArrowGO.Spawn(new Vector2(targetPos.x + currentPoint.x + randX, targetPos.y + (currentPoint.y + randY) * CageTilt));

                yield return new WaitForSeconds(.05f);
            }

            yield return new WaitForSeconds(2f);
            
            sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, 
                new MovementChangedEventArgs{Position = state.CurrentTarget != null ? state.CurrentTarget.position : sourceEntity.transform.position});
            
            ChangeEntityAnimation("land");
        }
        
        private Vector2 GetFuturePlayerPos()
        {
            if (state.CurrentTarget == null) return sourceEntity.transform.position;
            MovementData targetMovementData = state.CurrentTarget.GetComponent<MovementData>();
            
            var direction = new Vector3(targetMovementData.Facing.x, targetMovementData.Facing.y, state.CurrentTarget.position.z);            
            // The prediction leads the target along its facing by its desired speed times
            // AnticipationTime: a speed of 5 with the default 0.2 aims one unit ahead. The z value
            // is dropped when the result converts to Vector2.
            var futurePos = state.CurrentTarget.position + direction.normalized * targetMovementData.DesiredSpeed.magnitude * AnticipationTime;

            return futurePos;
        }
    }
}
