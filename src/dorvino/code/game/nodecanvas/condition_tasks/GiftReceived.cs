using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;
using dorvino.code.game.items;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Name("Gift Received")]
    [Category("Dorvino/Gameplay")]
    [Icon("Dorvino")]
    public class GiftReceived : ConditionTask<Entity>
    {
        [BlackboardOnly]
        public BBParameter<string> saveItemIdAs;

        /// <summary>
        /// On Init we register ourselves for any event sent.
        /// </summary>>
        protected override string OnInit()
        {
            agent.RegisterForEvents(OnSelfEvent);
            return base.OnInit();
        }

        /// <summary>
        /// Called when agent requests an event. Here we check if it's the expected one and if so we return a true. 
        /// </summary>
        protected void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // if it's the event we care about..
            if (eventId == DorvinoEvents.ItemReceived)
            {
                ItemReceivedEventArgs e = eventArgs as ItemReceivedEventArgs;
                // Any received item passes; CheckGiftReceived is the variant that filters by name
                // or tags.
                saveItemIdAs.value = e.ItemId;
                YieldReturn(true);
            }
        }

        /// <summary>
        /// Succeeds only through YieldReturn from the event; polling gives false.
        /// </summary>
        protected override bool OnCheck() { return false; }
    }
}
