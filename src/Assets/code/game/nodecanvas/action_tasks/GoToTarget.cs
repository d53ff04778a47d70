/*
 * Graph action that steers the agent's PathfinderBehaviour toward a GameObject held on the
 * blackboard. The target is pushed to the pathfinder on start and again on every update, so a
 * changed blackboard value redirects the agent. The action fails when the target is null and
 * succeeds when Timeout has passed, not when the agent arrives.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace Assets.code.game.nodecanvas.action_tasks
{
    [Category("Dorvino")]
    [Icon("dorvino")]
    [Name("Go to target")]
    public class GoToTarget : ActionTask
    {
        public BBParameter<GameObject> Target;
        public BBParameter<float> Timeout;

        PathfinderBehaviour pathfinder;

        protected override string info => "Go to " + Target.name;

        protected override string OnInit()
        {
            pathfinder = agent.GetComponent<PathfinderBehaviour>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            SetTarget();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            SetTarget();
            if (elapsedTime > Timeout.value)
            {
                EndAction(true);
            }
        }

        /// <summary>
        /// Shared by OnExecute and OnUpdate; a null target ends the action as failed before the
        /// pathfinder is touched.
        /// </summary>
        void SetTarget()
        {
            if (Target.value == null)
            {
                EndAction(false);
                return;
            }

            pathfinder.PathfindingObjectTarget = Target.value;
        }
    }
}
