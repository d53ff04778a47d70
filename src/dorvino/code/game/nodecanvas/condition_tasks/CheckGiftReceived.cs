using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.items;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas.condition_tasks
{
    [Name("Check Gift Received")]
    [Category("Dorvino/Gameplay")]
    [Icon("Dorvino")]
    public class CheckGiftReceived : ConditionTask<Entity>
    {
        public BBParameter<string> CheckName;

        public BBParameter<List<string>> CheckHasTags;

        [BlackboardOnly]
        public BBParameter<string> saveItemIdAs;

        protected override string info
        {
            get
            {
                string cn = "N/A";
                if(!CheckName.isNull) { cn = CheckName.value; }
                return "Gift Received: " + cn;
            }
        }

        /// <summary>
        /// On Init we register ourselves for any event sent.
        /// </summary>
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
                // first we assume true, then for any comparison failure set false.

                bool ok = true;

                // A null or empty name leaves the item id unchecked.
                if (!CheckName.isNull && !string.IsNullOrEmpty(CheckName.value))
                {
                    ok &= e.ItemId == CheckName.value;
                }

                // When a tag list is set, every tag in it must be on the item looked up by id.
                if (!CheckHasTags.isNull)
                {
                    // The item is looked up only when tags are checked.
                    Item item = Globals.Content.Items.GetById(e.ItemId);
                    ok &= item.Tags.HasAll(CheckHasTags.value);
                }

                // Both checks are ANDed into ok, so any failed comparison blocks the result.
                if (ok)
                {
                    // The id is stored before yielding so the tree can read it on the same
                    // success.
                    saveItemIdAs.value = e.ItemId;
                    YieldReturn(true);
                }
            }
        }

        /// <summary>
        /// This condition succeeds only through YieldReturn from the event handler; polling always
        /// gives false.
        /// </summary>
        protected override bool OnCheck() { return false; }
    }
}
