/*
 * Sets a single pathfinder destination near the player, on the agent's side, and succeeds at once.
 * The destination lies range_distance minus 3 from the player along the line from the player to
 * the agent.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using dorvino.code.game.behaviours;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas
{
    [Name("Run Towards Zaldezo")]
    [Icon("dorvino")]
    [Category("Dorvino")]
    public class RunTowardsZaldezoAction : ActionTask
    {
        public BBParameter<Entity> PlayerEntity;

        [RequiredField]
        public BBParameter<float> range_distance = 10.0f;

        private PathfinderBehaviour pathfindingBehaviour;

        protected override string OnInit()
        {
            pathfindingBehaviour = agent.gameObject.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            GetRunTowardsLocation();
            EndAction(true);
        }

        private void GetRunTowardsLocation()
        {

            Vector3 PlayerPosition = PlayerEntity.value.transform.position;
            // The vector points from the player to the agent, so the destination ends up between
            // them rather than past the player.
            Vector2 directionTowardsPlayer = agent.transform.position - PlayerPosition;
            // Example: player at (0,0), agent at (10,0), range 10 gives (7,0). A range below 3
            // turns the offset negative and puts the destination on the far side of the player.
            Vector2 runTowardsPosition = directionTowardsPlayer.normalized * (range_distance.value-3);

            pathfindingBehaviour.PathfindingTarget = (Vector2)PlayerPosition + runTowardsPosition;
        }
    }
}
