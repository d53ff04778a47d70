/*
 * Graph action that turns the agent toward or away from Enemy by writing a direction into its
 * MovementData input, then succeeds at once.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;

namespace dorvino.code.game.nodecanvas.action_tasks
{
    [Icon("dorvino")]
    [Name("Face Enemy")]
    [Category("Dorvino")]
    public class FaceEnemy : ActionTask
    {
        [RequiredField] public BBParameter<GameObject> Enemy;
        public BBParameter<float> Orientation = 1f;

        protected override void OnExecute()
        {
            base.OnExecute();
            MovementData movementData = agent.gameObject.GetComponent<MovementData>();
            Vector3 agentPos = movementData.transform.position;
            Vector3 targetPos = Enemy.value.transform.position;
            // Unit direction times Orientation: with the agent at the origin and the enemy at
            // (3,4), the result is (0.6, 0.8), and Orientation -1 gives (-0.6, -0.8).
            movementData.InputDirection = (targetPos - agentPos).normalized * Orientation.value;
            EndAction(true);
        }
    }
}
