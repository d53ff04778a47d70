/*
 * Action task that sets the agent's pathfinding target to the blackboard RandomPos once, then runs
 * for Duration seconds of the agent entity's game time. It succeeds when that time is up, whether
 * or not the position was reached. The pathfinder and Entity are cached in OnInit and reused on
 * each execute.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using dorvino.code.game.behaviours;
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.engine;


namespace dorvino.code.game.nodecanvas.actiontasks {
    [Icon("dorvino")]
    [Name("Timed wander around self")]
    [Category("Dorvino")]
    public class TimedWanderAroundSelf : ActionTask {
        [BlackboardOnly]
        public BBParameter<Vector2> RandomPos;

        [BlackboardOnly]
        public BBParameter<float> Duration;

        float elapsed;

        Entity agentEntity;

        PathfinderBehaviour pathfinder;

        protected override string OnInit() {
            this.pathfinder = this.agent.GetComponent<PathfinderBehaviour>();
            this.agentEntity = this.agent.GetComponent<Entity>();

            return base.OnInit();
        }

        protected override void OnExecute() {
            base.OnExecute();

            // The target is written once per execute; later changes to RandomPos do not reach the
            // pathfinder during this run.
            this.pathfinder.PathfindingTarget = this.RandomPos.value;
            this.elapsed = 0f;
        }

        protected override void OnUpdate() {
            base.OnUpdate();

            // The task ends once elapsed reaches Duration, including when Duration is 0.
            if (this.elapsed <= this.Duration.value) {
                // With Duration 1 and 0.3 s per update, elapsed goes 0.3, 0.6, 0.9, 1.2, and the
                // fourth update ends the task.
                this.elapsed += DorvinoTime.GetElapsedGameTime(this.agentEntity);
                if (this.elapsed >= this.Duration.value) {
                    this.EndAction(true);
                }
            }
        }
    }
}
