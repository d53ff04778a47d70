/*
 * Condition that passes only when the agent has free space around itself and a free lane toward
 * the blackboard target. Both tests go through DorvinoPhysics and use the same layer mask.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Name("Has Lane To Target")]
    [Category("Dorvino")]
    [Icon("dorvino")]
    public class HasLaneToTargetCondition : ConditionTask
    {
        [BlackboardOnly]
        [RequiredField]
        public BBParameter<GameObject> Target;

        [RequiredField]
        public LayerMask Layer;

        [RequiredField]
        public BBParameter<float> LaneWidth;

        [RequiredField]
        public BBParameter<float> LaneLength;

        [RequiredField]
        public BBParameter<float> Radius;
        
        protected override bool OnCheck()
        {
            // An unset or destroyed target fails the condition before any physics query runs.
            if (Target != null && Target.value != null)
            {
                // Checks that nothing on Layer lies within Radius of the agent.
                bool IsClear = DorvinoPhysics.CheckAreaAroundPointIsFree(agent.transform, Layer, Radius.value);
                bool IsLaneClear = DorvinoPhysics.FreeLaneToTarget(agent.transform, Target.value.transform, Layer, LaneWidth.value, LaneLength.value);

                // Both queries run on every check, and the condition needs both of them to report
                // free space.
                return IsClear && IsLaneClear;
            }

            return false;
        }
    }
}
