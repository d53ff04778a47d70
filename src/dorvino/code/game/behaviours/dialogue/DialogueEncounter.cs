/*
 * Runs a conversation when its entity receives InteractedWith. It hides the player-detection
 * child, flags every DialogueActor under the parent as in a conversation, and asks
 * PlayerMoveAndLock to move the player into dialogue mode. When that setup reports finished, it
 * starts the conversation through the Director and listens for the DialogueManager's
 * conversationEnded event. On end it can store the current entry id for the next start. It then
 * returns the player to world mode, re-enables detection after the transition time unless the
 * encounter is single-shot, and clears the actor flags at the end of the frame. OnDisable resets
 * the detection object and the actor flags directly.
 */
using System.Collections;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue {

    /// <summary>
    /// Represents an encounter between the player and another character e.g. a door attendant who is to be talked to.
    /// </summary>
    public class DialogueEncounter : DorvinoBehaviour{

        [ConversationPopup(true)]
        [Tooltip("Conversation to start. Leave blank for no conversation.")]
        public string conversation = string.Empty;
        public bool PreserveConversationState;
        public ConversationUISettings uiSettings;
        public Transform conversantTransform;
        public bool UsesCombinedActors = false;
        [HideInInspector]
        public int ConversationEntryId;
        public bool SingleShotInteraction = false;
        public bool conversationOngoing = false;
        public DialogueActor[] actors;

        // transform for player detection where the conversation starts 
        private Transform playerDetection;
        private PlayerMoveAndLock playerMoveAndLock;

        private Transform greetingMessageGO;

        bool conversationActive;

        private const string UniqueName = "dialogue_encounter";

        public override void GetReferences ()
        {
            base.GetReferences ();

            // Without a parent, actors keeps whatever value it was assigned in the inspector.
            if(this.transform.parent != null && this.transform.parent.GetComponentsInChildren<DialogueActor>() != null)
                actors = this.transform.parent.GetComponentsInChildren<DialogueActor> ();

            // grab player detection
            playerMoveAndLock = transform.Find("player_move_and_lock").GetComponent<PlayerMoveAndLock>();
            playerDetection = transform.Find("player_detection");

            if(PreserveConversationState)
            {
                // -1 is the same entry id passed when state is not preserved, so the first talk
                // starts the same way either way; later talks use the id stored at conversation
                // end.
                ConversationEntryId = -1;
            }

            if (UsesCombinedActors)
            {
                // Only this encounter survives among the encounters under the shared parent; the
                // GameObjects of the others are destroyed.
                DialogueEncounter[] encounters = transform.parent.GetComponentsInChildren<DialogueEncounter>();

                foreach (DialogueEncounter encounter in encounters)
                {
                    if (encounter != this)
                    {
                        Destroy(encounter.gameObject);
                    }
                }
            }
        }

        public override void OnUpdate ()
        {
            base.OnUpdate();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            // Event InteractedWith is the interaction that starts a talk.
            if (eventId == DorvinoEvents.InteractedWith)
            {
                PlayerWantsToTalkNew(eventArgs);
            }
        }

        void PlayerWantsToTalkNew(DorvinoEventArgs eventArgs)
        {
            var interactedEventArgs = eventArgs as InteractedWithEventArgs;
            Entity player = interactedEventArgs.SourceEntity;

            conversationActive = true;
            
            if(actors.Length > 0)
            {
                foreach(DialogueActor actor in actors)
                {
                    actor.conversationOngoing = true;
                }
            }

            if (playerDetection)
            {
                // Turning detection off stops a new interaction from being triggered while this
                // one is in progress.
                playerDetection.gameObject.SetActive(false);
            }

            // The handler is subscribed before the transition begins, so a finished event raised
            // during TransitionToDialogueMode is still caught.
            playerMoveAndLock.OnFinishedSetupEvent += StartDialogueConversation;
            playerMoveAndLock.TransitionToDialogueMode(player);
        }

        void StartDialogueConversation(Entity playerEntity) {
            // Unsubscribing first stops handlers from piling up over repeated interactions.
            playerMoveAndLock.OnFinishedSetupEvent -= StartDialogueConversation;
            var startConversastionEventArgs = new StartConversastionEventArgs
            {
                PlayerController = playerEntity.GetComponent<PlayerController>(),
                Settings = uiSettings,
                ConversationId = conversation,
                actorTransform = playerEntity.transform,
                conversantTransform = GetConversantTransform(),
                ConversationEntryId = PreserveConversationState ? ConversationEntryId : -1
            };

            // Removed again in Dialogue_conversationEnd, so each conversation this encounter
            // starts gets one end callback.
            DialogueManager.instance.conversationEnded += Dialogue_conversationEnd;
            DorvinoGame.Director.DoGameplayDialogue(startConversastionEventArgs);
        }

        private Transform GetConversantTransform()
        {
            Transform trasformToReturn;
            if (conversantTransform)
            {
                trasformToReturn = conversantTransform;
            }
            else
            {
                DorvinoDebug.LogWarning("Could not find Conversant transform for: " + transform.parent.name);
                DorvinoDebug.LogWarning("Resorting to using it's parent as a failsafe");
                trasformToReturn = transform.parent;
                // Caching the parent means the warnings are logged only the first time.
                conversantTransform = trasformToReturn;
            }

            return trasformToReturn;
        }

        void Dialogue_conversationEnd (Transform actor)
        {
            DialogueManager.instance.conversationEnded -= Dialogue_conversationEnd;
            if (PreserveConversationState)
            {
                ConversationState state = DialogueManager.instance != null ? DialogueManager.instance.CurrentConversationState : null;
                if (state != null)
                {
                    // Stores the id of the entry shown when the conversation ended, so the next
                    // start resumes from there.
                    ConversationEntryId = state.subtitle.dialogueEntry.id;
                }
            }

            // The player is always put back into world mode, even when no state could be stored.
            ConversationEnded();
        }

        void ConversationEnded()
        {
            DorvinoGame.Director.SetGameplayInput();
            playerMoveAndLock.TransitionToWorldMode();

            // OnDisable clears this flag, so an end that arrives after the encounter was disabled
            // starts no coroutines.
            if (conversationActive)
            {
                if (!SingleShotInteraction)
                {
                    StartCoroutine(DelayPlayerDetectionReactivation());
                }

                if (actors.Length > 0)
                {
                    StartCoroutine(DelayedActorConversationEnd());
                }
            }
        }

        IEnumerator DelayedActorConversationEnd()
        {
            // Actors keep their conversation flag for the rest of the frame in which the
            // conversation ended.
            yield return new WaitForEndOfFrame();

            if (actors.Length > 0)
            {
                foreach (DialogueActor actor in actors)
                {
                    actor.conversationOngoing = false;
                }
            }
        }

        IEnumerator DelayPlayerDetectionReactivation()
        {
            // Detection returns only once the player's world-mode transition has had time to
            // finish.
            yield return new WaitForSeconds(playerMoveAndLock.TransitionDuration);
            if (playerDetection)
            {
                playerDetection.gameObject.SetActive(true);
            }
        }

        void OnDisable()
        {
            // Detection and actor flags are reset here directly, because ConversationEnded will no
            // longer start its delayed coroutines.
            conversationActive = false;

            if (playerDetection)
            {
                playerDetection.gameObject.SetActive(true);
            }

            if (actors.Length > 0)
            {
                foreach (DialogueActor actor in actors)
                {
                    actor.conversationOngoing = false;
                }
            }
        }
    }
}
