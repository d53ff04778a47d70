/*
 * Runs one Raltenex dialogue from start to result. StartRaltenexDialogue announces the dialog and
 * resets the three thought bubbles. It then hooks the choice actor's selection and the Dialogue
 * Manager's conversationEnded event. Finally it posts StartDialogueConversation, which
 * DorvinoDialogueManagerDSU turns into the actual conversation. A selection is stored in the
 * current result, and when the conversation ends the bubbles are closed and OnDialogueEnded
 * receives that result.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;

namespace dorvino.code.engine.UI.menus
{
    public class RaltenexDialogueManager : MonoBehaviour
    {
        public RaltenexConversation ChoiceActor;
        public RaltenexDialogueThought FirstRaltenexDialogueThought;
        public RaltenexDialogueThought SecondRaltenexDialogueThought;
        public RaltenexDialogueThought ThirdRaltenexDialogueThought;
        public event RaltenexDialogueCallback OnDialogueEnded;

        /// <summary>
        /// A new result is made for each dialogue; PlayerSelection keeps its default if no choice
        /// is made before the conversation ends.
        /// </summary>
        RaltenexDialogueResults currentDialogueResult;
        RaltenexDialogueData dialogueData;

        public void StartRaltenexDialogue(RaltenexDialogueData dialogueData, PlayerController playerController)
        {
            dorvino.code.game.utils.Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartRaltenexDialog, null);

            this.dialogueData = dialogueData;
            currentDialogueResult = new RaltenexDialogueResults();

            // Removed again after the first selection, so only one choice is recorded per start.
            ChoiceActor.OnPlayerSelected += ChoiceActor_OnPlayerSelected;

            // Removed in Raltenex_conversationEnded, so only the first conversation end after this
            // call reaches the manager.
            DialogueManager.instance.conversationEnded += Raltenex_conversationEnded;
            string conversationId = dialogueData.ConversationId;

            // Prep
            ChoiceActor.ClearChoices();
            // Choice dialogues ignore the data's ConversationId and run the shared "Raltenex/Choice"
            // conversation on the current choice set.
            if (dialogueData.DialogueType == RaltenexDialogType.Choice)
            {
                ChoiceActor.SetChoiceSet(dialogueData.RaltenexChoiceSet);

                conversationId = "Raltenex/Choice";
            }

            ShowDialogueUI();

            // The data's canCancel flag is carried into the UI settings; no actor or conversant
            // transform is given.
            var args = new StartConversastionEventArgs()
            {
                PlayerController = playerController,
                Settings = ConversationUISettings.GetRaltenexSettings(false, dialogueData.canCancel),
                ConversationId = conversationId,
                actorTransform = null,
                conversantTransform = null,
                ConversationEntryId = -1
            };

            // The conversation is not started here; DorvinoDialogueManagerDSU picks up this event in
            // its own Update.
            dorvino.code.game.utils.Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartDialogueConversation, args);
        }

        private void Raltenex_conversationEnded(Transform t)
        {
            // Unsubscribed first, so later conversations do not close the bubbles unless a new
            // dialogue subscribes again.
            DialogueManager.instance.conversationEnded -= Raltenex_conversationEnded;
            DismissDialogueUi();
        }

        private void ChoiceActor_OnPlayerSelected(RaltenexDialogueResults dialogueResults, object tagData)
        {
            currentDialogueResult.PlayerSelection = dialogueResults.PlayerSelection;
            ChoiceActor.OnPlayerSelected -= ChoiceActor_OnPlayerSelected;
            // Resets the choice actor to an empty set on its first page.
            ChoiceActor.ClearChoices();
        }

        private void ShowDialogueUI()
        {
            // Clears each bubble's ended flag so its Update resumes syncing the active area.
            this.FirstRaltenexDialogueThought.SetDialogBubbleDefaultState();
            this.SecondRaltenexDialogueThought.SetDialogBubbleDefaultState();
            this.ThirdRaltenexDialogueThought.SetDialogBubbleDefaultState();
        }

        private void DismissDialogueUi()
        {
            this.FirstRaltenexDialogueThought.ConversationEnded();
            this.SecondRaltenexDialogueThought.ConversationEnded();
            this.ThirdRaltenexDialogueThought.ConversationEnded();

            // The stored result is passed with null tag data.
            if (this.OnDialogueEnded != null)
                this.OnDialogueEnded(this.currentDialogueResult, null);
        }
    }
}
