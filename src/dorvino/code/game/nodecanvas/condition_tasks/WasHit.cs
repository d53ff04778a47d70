/*
 * Event condition that becomes true when the agent's Entity raises Hit, after storing the
 * attacker's Id on the blackboard.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Category("Dorvino/EntityEvents")]
    [Icon("Dorvino")]
    [Name("Was Hit")]
    public class WasHit : ConditionTask<Entity>
    {
        /// <summary>
        /// Blackboard variable that receives the Id of the entity that dealt the hit.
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

        protected void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {

            // All other event ids are ignored.
            if (eventId == DorvinoEvents.Hit)
            {
                HitResultsEventArgs e = eventArgs as HitResultsEventArgs;
                Entity attacker = e.Attacker;
                // Stored before YieldReturn, so nodes that act on the true result see the current
                // attacker.
                saveSourceIdAs.value = attacker.Id;
                YieldReturn(true);
            }
        }

        /// <summary>
        /// Polling always fails, because the result comes only from the event callback.
        /// </summary>
        protected override bool OnCheck() { return false; }
    }
}
