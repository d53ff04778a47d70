/*
 * Runs a conversation after a boss dies. Each frame it drains persistent EnableBossDialogue events
 * and ignores those meant for another room. It hands the player and boss to a child
 * BossDeathMoveAndLock, which moves them into dialogue mode. When that setup finishes, it starts
 * the conversation through the director. When the Dialogue System reports the conversation ended,
 * it restores gameplay and world mode. It can also store the last dialogue entry reached so a
 * later run can resume from it.
 */
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue
{
    public class BossDeathDialogueEncounter : DorvinoBehaviour
    {
        [Tooltip("Conversation to start. Leave blank for no conversation.")][ConversationPopup(true)]
        public string conversation = string.Empty;

        public bool PreserveConversationState = false;
        public ConversationUISettings uiSettings;

        [HideInInspector]
        public int ConversationEntryId;

        /// <summary>
        /// Child component that moves and locks both actors; its setup-finished event drives the
        /// next step.
        /// </summary>
        private BossDeathMoveAndLock actorsMoveAndLock;
        /// <summary>
        /// Set in StartBossDialogue and read later in StartDialogueConversation, where the boss
        /// becomes the conversant.
        /// </summary>
        private Entity bossEntity;

        private string UniqueName = "BossDeathDialogueEncounter";
        private DorvinoBusSystem.FrameEventCallback OnBossDialogue_cb;

        public override void GetReferences()
        {
            base.GetReferences();
            // Used as the listener key for ProcessPersistentEvents, so each instance is told apart
            // by its instance ID rather than by the shared default string.
            UniqueName = GetInstanceID().ToString();
            // Cached once so Update does not convert the method group to a new delegate every
            // frame.
            OnBossDialogue_cb = OnBossDialogue;
            // Requires a child with exactly this name; without it, Find returns null and the
            // GetComponent call throws.
            actorsMoveAndLock = transform.Find("player_and_boss_move_and_lock").GetComponent<BossDeathMoveAndLock>();

            if (PreserveConversationState)
            {
                // Starts from -1, the same value sent when state is not preserved, so the first
                // run matches a non-preserving one.
                ConversationEntryId = -1;
            }
        }

        void Update()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EnableBossDialogue, UniqueName, OnBossDialogue_cb);
        }

        public void OnBossDialogue(DorvinoEventArgs eventArgs)
        {
            // Any other argument type gives null here.
            EnableBossDialogueArgs args = eventArgs as EnableBossDialogueArgs;

            DorvinoRoom parentRoom = DorvinoRoom.GetParentRoom(transform);

            // A boss death in a different room leaves this encounter idle.
            if (parentRoom != args.room)
            {
                return;
            }

            StartBossDialogue(args.BossEntity, args.MovementType);
        }

        public void StartBossDialogue(Entity bossEntity, BossMovementType movementType)
        {
            // The first player in the game state is always the one who talks.
            Entity playerEntity = Globals.Instance.CurentGameState.Players[0].Entity;
            this.bossEntity = bossEntity;
            
            // Subscribed before the transition starts, so the callback is in place when setup
            // finishes.
            actorsMoveAndLock.OnFinishedBossDialogueSetupEvent += StartDialogueConversation;
            actorsMoveAndLock.TransitionToDialogueMode(playerEntity, bossEntity, movementType);
        }

        private void StartDialogueConversation(Entity playerEntity)
        {
            // Unsubscribed at once, so the next StartBossDialogue call, which subscribes again,
            // does not fire this handler twice.
            actorsMoveAndLock.OnFinishedBossDialogueSetupEvent -= StartDialogueConversation;

            StartConversastionEventArgs startConversationArgs = new StartConversastionEventArgs
            {
                PlayerController = playerEntity.GetComponent<PlayerController>(),
                Settings = uiSettings,
                ConversationId = conversation,
                actorTransform = playerEntity.transform,
                conversantTransform = bossEntity.transform,
                ConversationEntryId = PreserveConversationState ? ConversationEntryId : -1
            };

            // Same one-shot pattern as the setup event: the handler removes itself in
            // Dialogue_conversationEnded.
            DialogueManager.instance.conversationEnded += Dialogue_conversationEnded;
            DorvinoGame.Director.DoGameplayDialogue(startConversationArgs);
        }

        private void Dialogue_conversationEnded(Transform t)
        {
            DialogueManager.instance.conversationEnded -= Dialogue_conversationEnded;

            if (PreserveConversationState)
            {
                // Records the entry shown last so the next conversation starts from it.
                ConversationEntryId = DialogueManager.instance.CurrentConversationState.subtitle.dialogueEntry.id;
            }

            ConversationEnded();
        }

        private void ConversationEnded()
        {
            // Gameplay is restored first, then the actors are released from their locked dialogue
            // positions.
            DorvinoGame.Director.DoGameplay(true);
            actorsMoveAndLock.TransitionToWorldMode();
        }
    }
}
