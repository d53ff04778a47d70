/*
 * Sends the agent to a point min_distance from the enemy, on the side opposite the enemy from the
 * agent's point of view. One pathfinder destination is set, and the task succeeds at once.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Run away")]
    [Category("Dorvino")]
    public class RunAwayAction : ActionTask
    {
        public BBParameter<Transform> Enemy;

        [RequiredField]
        public BBParameter<float> min_distance = 10.0f;

        private PathfinderBehaviour pathfindingBehaviour;


        protected override string OnInit()
        {
            pathfindingBehaviour = agent.gameObject.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }
        #region Actions

        protected override void OnExecute()
        {
            base.OnExecute();
            GetRunAwayLocation();
            EndAction(true);
        }

        #endregion

        #region Methods
        private void GetRunAwayLocation()
        {

            Vector3 enemeyPosition = Enemy.value.position;
            // The Vector3 difference is converted to a Vector2, which drops z.
            Vector2 directionAwayFromEnemy = agent.transform.position - enemeyPosition;
            Vector2 runAwayPosition = directionAwayFromEnemy.normalized * min_distance.value;

            // The distance is measured from the enemy, not the agent. Example: enemy at (0,0),
            // agent at (2,0), min 10 gives (10,0). If the two positions coincide, the direction is
            // zero and the destination is the enemy's own position.
            pathfindingBehaviour.PathfindingTarget = (Vector2)enemeyPosition + runAwayPosition;
            

        }
        #endregion
    }
}
