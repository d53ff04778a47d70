/*
 * Condition that compares the distance from the agent to the blackboard's "target" GameObject with
 * a threshold, using the chosen comparison.
 */
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;


namespace dorvino.code.game.nodecanvas.conditiontasks
{
    [Name("Distance to Enemy")]
    [Category("Dorvino")]
    [Icon("Dorvino")]
    public class DistanceToEnemy : ConditionTask<Transform>
    {
        public CompareMethod checkType = CompareMethod.LessThan;
        public BBParameter<float> distance = 10f;
        /// <summary>
        /// Tolerance passed to OperationTools.Compare.
        /// </summary>
        [SliderField(0.0f, 0.1f)]
        public float floatingPoint = 0.05f;

        protected override string info
        {
            get { return "Distance to Enemy" + OperationTools.GetCompareString(checkType) + distance; }
        }

        protected override bool OnCheck()
        {
            // Reads the blackboard variable named "target", not a field of this task.
            var enemy = blackboard.GetValue<GameObject>("target");
            if (enemy == null)
            {
                // With no target set, the condition fails whatever comparison is chosen.
                return false;
            }

            // Full 3D distance between the two positions.
            var distanceToEnemy = Vector3.Distance(agent.position, enemy.transform.position);
            return OperationTools.Compare(distanceToEnemy, distance.value, checkType, floatingPoint);
        }
    }
}
