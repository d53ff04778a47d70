/*
 * Action task that succeeds once Duration seconds of the agent entity's game time have passed,
 * timed with DorvinoTime rather than frame time.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas
{
    [Name("Wait")]
    [Category("Dorvino")]
    [Icon("dorvino")]
    public class WaitAction : ActionTask
    {
        public BBParameter<float> Duration;

        float timelapse;

        Entity entity;

        protected override void OnExecute()
        {
            base.OnExecute();

            // Entity is fetched on each execute and passed to DorvinoTime for per-entity game time.
            entity = agent.GetComponent<Entity>();
            timelapse = 0f;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // The check runs before the time is added, so the task ends one update after reaching
            // Duration. With Duration 1 and 0.4 s per update, the total goes 0.4, 0.8, 1.2, and
            // the fourth update ends the task; Duration 0 ends it on the first update.
            if (timelapse >= Duration.value)
            {
                EndAction(true);
            }
            else 
            {
                timelapse += DorvinoTime.GetElapsedGameTime(entity);
            }
        }
    }
}
