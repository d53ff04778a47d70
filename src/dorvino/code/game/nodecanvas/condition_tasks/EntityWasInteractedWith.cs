/*
 * Event condition that becomes true when the agent is hit or interacted with. It stores the Id of
 * the causing entity on the blackboard. Its polling check always returns false.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Icon("Dorvino")]
    [Name("Was Interacted With")]
    [Category("Dorvino/EntityEvents")]
    public class EntityWasInteractedWith : ConditionTask<Entity>
    {
        /// <summary>
        /// Receives the attacker's Id for a hit, or the source entity's Id for an interaction.
        /// </summary>
        [BlackboardOnly]
        public BBParameter<int> saveSourceIdAs;

        /// <summary>
        /// On Init we register ourselves for any event sent.
        /// </summary>
        protected override string OnInit()
        {
            agent.RegisterForEvents(OnSelfEvent);
            return base.OnInit();
        }

        /// <summary>
        /// Events other than Hit and InteractedWith are ignored and yield nothing.
        /// </summary>
        protected void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {

            // currently support getting hit or interacted with
            if (eventId == DorvinoEvents.Hit)
            {
                HitResultsEventArgs e = eventArgs as HitResultsEventArgs;
                // The Id is written before YieldReturn, so nodes that react to the true result can
                // read it.
                saveSourceIdAs.value = e.Attacker.Id;
                YieldReturn(true);
            }
            else if (eventId == DorvinoEvents.InteractedWith)
            {
                InteractedWithEventArgs e = eventArgs as InteractedWithEventArgs;
                // Same order as the hit branch: store the Id first, then yield true.
                saveSourceIdAs.value = e.SourceEntity.Id;
                YieldReturn(true);
            }
        }

        protected override bool OnCheck() { return false; }
    }
}
