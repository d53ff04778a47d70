/*
 * Watches the bus for StartDialogueConversation and turns each such event into a Dialogue System
 * conversation. It prepares the conversation UI with the event's player controller and settings
 * before starting the conversation, using the event's IDs and transforms. RaltenexDialogueManager
 * posts this event, so conversations start one Update later, on this object's frame.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.game;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using dorvino.code.engine.systems;
using I2.Loc;
using dorvino.code.engine;

namespace dorvino.code.engine.UI.menus
{
    public class DorvinoDialogueManagerDSU : MonoBehaviour
    {
        public DorvinoDialogueUIDSU conversationUi;
        private const string UniqueName = "DialogueManagerDSU";
        DorvinoBusSystem.FrameEventCallback OnStartConversation_cb;

        void Start()
        {
            // Built once so the same delegate is passed on each poll.
            this.OnStartConversation_cb = new DorvinoBusSystem.FrameEventCallback(this.OnStartConversation);
        }

        protected virtual void Update()
        {
            // Polling is skipped on frames where no Globals instance exists.
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartDialogueConversation, UniqueName, this.OnStartConversation_cb);
            }
        }

        protected void OnStartConversation(DorvinoEventArgs eventArgs)
        {
            StartConversastionEventArgs args = eventArgs as StartConversastionEventArgs;
            // A null conversation ID starts nothing and also leaves the UI unprepared.
            if (args.ConversationId == null)
            {
                return;
            }

            // The UI is prepared first so the conversation opens with these settings.
            conversationUi.PrepareForConversation(args.PlayerController, args.Settings);

            DialogueManager.StartConversation(args.ConversationId, args.actorTransform, args.conversantTransform, args.ConversationEntryId);
        }
    }
}
