using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Gives the red mushroom to whoever interacts with it, starts the cutscene and advances the
    /// quest, all in one interaction.
    /// </summary>
    class BloodyMushroomBehaviour : DorvinoBehaviour
    {
        private InteractionPrompt prompt;
        private Entity sourceActorEntity;
        private Entity destinationActorEntity;
        private string itemId;

        public override void GetReferences()
        {
            base.GetReferences();

            this.prompt = this.GetComponent<InteractionPrompt>();
        }

        //Whenever the entity recieves a self event
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // Always call the super method first
            base.OnSelfEvent(eventId, eventArgs);

            // Only event InteractedWith is handled; its args are assumed to be InteractedWithEventArgs, so
            // any other args type makes the cast null and the next line throws.
            if (eventId == DorvinoEvents.InteractedWith)
            {
                var interactionArgs = eventArgs as InteractedWithEventArgs;

                this.sourceActorEntity = this.GetComponent<Entity>();
                this.destinationActorEntity = interactionArgs.SourceEntity;
                this.itemId = "objective_mushroom_red";
                //Post event for trade
                Globals.Instance.TradeAnimationsStackController.GiftItem(itemId, sourceActorEntity.transform.position,
                    sourceActorEntity.Id, destinationActorEntity.Id, false);

                //Also trigger the cut scene
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation, null);
                DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
                DorvinoGame.CurrentGame.Narrative.SetQuestFlag("quest_mq3_vodnik_mother", "weed_status",
                "acquired");
                DorvinoGame.CurrentGame.Narrative.SetQuestSummary("leshy_q3b", "have_red");

                // Disabling the prompt keeps the gift and quest updates from firing a second time.
                this.prompt.enabled = false;
            }

        }
    }
}
