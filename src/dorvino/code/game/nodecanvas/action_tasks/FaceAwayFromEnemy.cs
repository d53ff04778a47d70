/*
 * Turns the agent's movement input to point straight away from the enemy, then succeeds in one
 * step. If no enemy is set, the task fails and the input is left unchanged.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using dorvino.code.game.components;
using dorvino.code.game.utils;
namespace dorvino.code.game.nodecanvas.action_tasks
{
    [Category("Dorvino")]
    [Name("FaceAwayFromEnemy")]
    [Icon("Dorvino")]
    public class FaceAwayFromEnemy : ActionTask
    {
        public BBParameter<GameObject> Enemy;

        private MovementData movementData;


        protected override string OnInit()
        {
            movementData = agent.GetComponent<MovementData>();
            return base.OnInit();
        }
        protected override void OnExecute()
        {
            base.OnExecute();
            if (Enemy.value == null)
            {
                EndAction(false);
                return;
            }
            Vector3 distanceVector = agent.gameObject.transform.position - Enemy.value.transform.position;
            // A unit vector from the enemy towards the agent; coinciding positions give a zero
            // vector.
            movementData.InputDirection = distanceVector.normalized;
            EndAction(true);
        }


    }
}
