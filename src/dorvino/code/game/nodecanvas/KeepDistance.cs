/*
 * Keeps the agent at a distance from a target that lies strictly between min_distance and
 * max_distance, or gives up once a game-time timeout runs out. Each update measures the isometric
 * distance to the target. If that distance falls outside the band, the update steers the
 * pathfinder to a point on the line from the target through the agent. The task succeeds when the
 * band is reached, when the timeout runs out or when there is no target, and the timer is cleared
 * each time it ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Name("Keep Distance")]
    [Category("Dorvino")]
    [Icon("dorvino")]
    public class KeepDistance : ActionTask
    {
        protected override string info => "Keep away from " + target;

        [RequiredField]
        public BBParameter<float> time_out = 3.0f;

        [RequiredField]
        public BBParameter<GameObject> target;

        [RequiredField]
        public BBParameter<float> min_distance = 5.0f;

        [RequiredField]
        public BBParameter<float> max_distance = 10.0f;

        /// <summary>
        /// Game time gathered during the current run; it is zeroed on every ending, so each run has
        /// the full time_out.
        /// </summary>
        private float timelapse = 0;

        private PathfinderBehaviour pathfindingBehaviour;
        private Entity agentEntity;
        
        protected override string OnInit()
        {
            pathfindingBehaviour = agent.gameObject.GetComponent<PathfinderBehaviour>();
            agentEntity = agent.gameObject.GetComponent<Entity>();
            timelapse = 0;
            return base.OnInit();
        }

        protected override void OnUpdate()
        {
            if (target.value != null)
            {
                
                    if (agentEntity)
                    {
                        // Time only builds up when the agent has an Entity; without one, the
                        // timeout can never end the task.
                        timelapse += DorvinoTime.GetElapsedGameTime(agentEntity);
                    }
                
                Vector2 enemeyPosition = target.value.transform.position;
                float distance = DorvinoMath.IsometricDistanceHack(agent.transform.position, enemeyPosition);
                // Both bounds are exclusive: with min 5 and max 10, a distance of exactly 5 or 10
                // keeps the task running.
                if ((distance > min_distance.value && distance < max_distance.value) || timelapse >= time_out.value)
                {
                    timelapse = 0;
                    EndAction(true);
                    return;
                }

                Vector2 agentPosition = agent.transform.position;
                Vector2 distanceVector = agentPosition - enemeyPosition;
                distanceVector.Normalize();
                // Example: agent at (3,0), target at (0,0), min 5, max 10 gives the direction
                // (1,0) and a destination of (7.5,0), the middle of the band. If the two positions
                // coincide, Normalize yields a zero vector and the destination is the target
                // itself.
                Vector2 targetPosition = enemeyPosition + distanceVector * (min_distance.value+max_distance.value)*0.5f;
                pathfindingBehaviour.PathfindingTarget = targetPosition;
                
            }
            else
                
            {
                
                    // A missing target counts as success, not failure.
                    timelapse = 0;
                    
                    EndAction(true);
                    return;
                
            }

        }
    }
}
