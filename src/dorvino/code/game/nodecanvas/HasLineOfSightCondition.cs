/*
 * Condition that is true when DorvinoPhysics reports an unblocked line of sight from the agent to
 * the blackboard target, tested against the given layer mask.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino")]
    [Icon("dorvino")]
    [Name("Has Line of Sight")]
    public class HasLineOfSightCondition : ConditionTask
    {
        [BlackboardOnly]
        [RequiredField]
        public BBParameter<GameObject> Target;

        [RequiredField]
        public LayerMask Layer;

        protected override bool OnCheck()
        {
            // The && chain short-circuits, so the line-of-sight query runs only once the target
            // and agent transforms exist.
            return Target.value != null && Target.value.transform != null && agent != null && agent.transform != null && DorvinoPhysics.LineOfSight(agent.transform, Target.value.transform, Layer);
        }
    }

}
