/*
 * Action task that keeps running until the agent is within DistanceCheck of the pathfinder's
 * PathfindingTarget, measured in 2D. It can also fail once elapsedTime passes a positive Timeout.
 * The PathfinderBehaviour is looked up once in OnInit, so the agent must already carry that
 * component when the task initializes.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace Assets.code.game.nodecanvas.action_tasks
{
    [Name("Wait For Pathfinder")]
    [Category("Dorvino")]
    [Icon("dorvino")]
    public class WaitForPathfinder : ActionTask
    {
        PathfinderBehaviour pathfinder;

        public float DistanceCheck = 1.0f;
        /// <summary>
        /// Zero or any negative value turns the timeout check off, because only values above zero
        /// are compared with elapsedTime.
        /// </summary>
        public float Timeout = -1.0f;

        protected override string info 
        {
            get 
            { 
                return "Wait for Pathfinder";
            }
        }

        protected override string OnInit()
        {
            this.pathfinder = this.agent.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (this.Timeout > 0 && elapsedTime > this.Timeout)
            {
                this.EndAction(false);
            }
            
            // The agent position is cast to Vector2 so its z is dropped before the distance is
            // measured against the 2D target.
            var distance = Vector2.Distance((Vector2)this.agent.transform.position, this.pathfinder.PathfindingTarget);
            if (distance < DistanceCheck)
            {
                this.EndAction(true);
            }
        }
    }
}
