/*
 * Action task that writes the blackboard Vector2 Target into the agent's
 * PathfinderBehaviour.PathfindingTarget and succeeds on the same execute. The component is cached
 * in OnInit, so the agent must already have it when the graph initializes.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;


namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Set Pathfinding Target")]
    [Category("Dorvino")]
    public class SetPathfindingTarget : ActionTask
    {
        [RequiredField]
        public BBParameter<Vector2> Target;

        PathfinderBehaviour pathfindingBehaviour;

        protected override string OnInit()
        {
            pathfindingBehaviour = agent.gameObject.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            // The value is read when the task executes, not when the graph initializes.
            pathfindingBehaviour.PathfindingTarget = Target.value;
            
            EndAction(true);
        }

        protected override string info 
        {
        	get { return "Set PathfindingTarget: " + Target; }
        }
    }
}
