/*
 * Action task that copies the blackboard GameObject Target into the agent's
 * PathfinderBehaviour.PathfindingObjectTarget and succeeds at once. The pathfinder component is
 * fetched once in OnInit and reused on every execute.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;


namespace dorvino.code.game.nodecanvas
{
    [Icon("dorvino")]
    [Name("Set Pathfinding Object Target")]
    [Category("Dorvino")]
    public class SetPathfindingObjectTarget : ActionTask
    {
        [RequiredField]
        public BBParameter<GameObject> Target;

        PathfinderBehaviour pathfindingBehaviour;

        protected override string OnInit()
        {
            pathfindingBehaviour = agent.gameObject.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            // The value is read at execute time, so the pathfinder gets whatever object the
            // blackboard holds at that moment.
            pathfindingBehaviour.PathfindingObjectTarget = Target.value;
            
            EndAction(true);
        }

        protected override string info 
        {
        	get { return "Set PathfindingTarget: " + Target; }
        }
    }
}
