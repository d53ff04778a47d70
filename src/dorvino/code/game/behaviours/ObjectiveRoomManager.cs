/*
 * Runs a one-time room encounter. The first collider to enter the trigger spawns an actor prefab
 * under ActorRoot, finds its actor and dialogue children, plays "appear" followed by a looping
 * "idle", and posts InteractedWith to the dialogue entity with the entering entity as its source.
 * Dialogue then calls Trigger. "dismiss" hides the dialogue, enables both room exits and plays
 * "disappear". "take_apple" or "take_item" plays "collect" on the word item and hides the item
 * object.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.triggers;
using dorvino.code.game.utils;
using dorvino.libs.yagaspineextensions;

namespace dorvino.code.game.behaviours
{
    public class ObjectiveRoomManager : DorvinoBehaviour, ITrigger
    {
        public GameObject RoomExitLeft;
        public GameObject RoomExitRight;
        public GameObject DorvinoActorPrefab;
        public GameObject ActorRoot;
        public GameObject ItemGameObject;
        public Entity WordItemEntity;

        private Entity DialogueEncounter;
        private Entity DorvinoEntity;
        private bool dialogueTriggered;

        protected override void OnGlobalsLoaded()
        {
            base.OnGlobalsLoaded();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (dialogueTriggered)
            {
                return;
            }

            // The flag is set before the Entity check, so a collider without an Entity still uses
            // up the one-time trigger.
            dialogueTriggered = true;

            Entity entity = collision.GetComponent<Entity>();

            if (entity == null)
                return;

            GameObject dorvinoInstance = DorvinoActorPrefab.Spawn(ActorRoot.transform, Vector2.zero);

            // The prefab must have children named exactly "dorvino_actor" and
            // "dialogue_encounter", each with an Entity; otherwise these lookups throw.
            DorvinoEntity = dorvinoInstance.transform.Find("dorvino_actor").GetComponent<Entity>();
            // Registering here lets OnExecutorEvent see the end of "appear" and switch to "idle".
            DorvinoEntity.RegisterForEvents(OnExecutorEvent);

            DialogueEncounter = dorvinoInstance.transform.Find("dialogue_encounter").GetComponent<Entity>();

            DorvinoEventsHelper.ChangeAnimation(DorvinoEntity, "appear", false, 1);

            // The entering entity is passed as SourceEntity, so the dialogue encounter treats that
            // entity as the one that interacted with it.
            DialogueEncounter.PostSelfEvent(DorvinoEvents.InteractedWith, new InteractedWithEventArgs { SourceEntity = entity });
        }

        private void TakeItem()
        {
            // These Unity object checks are false when a field is unassigned or its object has
            // been destroyed, so either step can be left out in the inspector.
            if (WordItemEntity)
            {
                DorvinoEventsHelper.ChangeAnimation(WordItemEntity, "collect", false);
            }

            if (ItemGameObject)
            {
                ItemGameObject.SetActive(false);
            }
        }

        private void EndItemInteraction()
        {
            DialogueEncounter.gameObject.SetActive(false);

            if (RoomExitLeft)
            {
                RoomExitLeft.SetActive(true);
            }

            if (RoomExitRight)
            {
                RoomExitRight.SetActive(true);
            }

            if (DorvinoEntity)
            {
                DorvinoEventsHelper.ChangeAnimation(DorvinoEntity, "disappear", false);
            }
        }

        private void OnExecutorEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // Only the end of "appear" is handled here. Every other animation event from the actor
            // is ignored.
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var animEventArgs = eventArgs as AnimationEventArgs;

                if (animEventArgs.AnimationName == "appear" && animEventArgs.AnimationEvent == Strings.AnimationEvents.Complete)
                {
                    DorvinoEventsHelper.ChangeAnimation(DorvinoEntity, "idle", true);
                }
            }
        }

        /// <summary>
        /// Calls are ignored until the room's trigger has fired or when no parameters are given.
        /// Only the first parameter is read, and it is matched case-sensitively.
        /// </summary>
        public void Trigger(params string[] parameters)
        {
            if (!dialogueTriggered)
            {
                return;
            }

            if (parameters.Length == 0)
            {
                return;
            }

            var action = parameters[0];

            if (action.Equals("dismiss"))
            {
                EndItemInteraction();
            }

            if (action.Equals("take_apple") || action.Equals("take_item"))
            {
                TakeItem();
            }
        }
    }
}
