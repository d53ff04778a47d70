/*
 * Drops a volley of arrows on the target's predicted position once the jump animation completes,
 * then lands the entity on the target. The health ratio picks the number of arrows: below 0.33
 * uses level 3, below 0.66 uses level 2, and anything else uses level 1. ShootArrow spawns them as
 * a coroutine, TimeBetweenArrows apart. It then waits two seconds, posts PositionChanged with the
 * target's position (or its own with no target) and switches to "land".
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
    internal class CM_Nightingale_Arrow_Shower : CombatMoveScript
    {
        public GameObject ArrowGO;
        public float TimeBetweenArrows = 0.3f;

        //Constants
        public int NoOfArrowLevel_1 = 3;
        public int NoOfArrowLevel_2 = 4;
        public int NoOfArrowLevel_3 = 5;
        public float AnticipationTime = 1f;
        public float ArrowsOffset = 0.1f;
        
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "jump" && eventName == "Complete")
            {
                CharacterStats stats = sourceEntity.GetComponent<CharacterStats>();
                if (stats.HealthRatio < 0.33) StartCoroutine(ShootArrow(NoOfArrowLevel_3, TimeBetweenArrows)); else
                if (stats.HealthRatio < 0.66) StartCoroutine(ShootArrow(NoOfArrowLevel_2, TimeBetweenArrows)); else
                    StartCoroutine(ShootArrow(NoOfArrowLevel_1, TimeBetweenArrows));
                
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        IEnumerator ShootArrow(int noOfArrows, float delay)
        {
            for (int i = 0; i < noOfArrows; i++)
            {
                // The prediction is redone for every arrow, so later arrows follow a moving
                // target. Each arrow is also scattered by a random offset inside a circle of
                // radius ArrowsOffset.
                var futurePos = GetFuturePlayerPos() + RandomTargetOffset();

                ArrowGO.Spawn(futurePos);

                // The delay also runs after the last arrow: 3 arrows 0.3 seconds apart plus the
                // fixed 2 seconds take 2.9 seconds before landing.
                yield return new WaitForSeconds(delay);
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
            // With the default AnticipationTime of 1, a target whose desired speed is 4 is aimed
            // at 4 units ahead along its facing.
            var futurePos = state.CurrentTarget.position + direction.normalized * targetMovementData.DesiredSpeed.magnitude * AnticipationTime;

            return futurePos;
        }

        private Vector2 RandomTargetOffset()
        {
            return ArrowsOffset * Random.insideUnitCircle;
        }
    }
}
