/*
 * Starts a dialogue for the player once gameplay begins after this spawn point is activated. The
 * SpawnPointActivated self event stores the player entity and arms a flag. Each update polls
 * GameplayStart persistent events, and the callback disarms the flag and posts InteractedWith from
 * that player, either to the configured encounter or to every encounter in the same room that
 * carries all the listed tags.
 */
using UnityEngine;
using dorvino.code.engine.systems;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.components;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(SpawnPoint))]
    public class TriggerDialogueWhenPlayerSpawns : DorvinoBehaviour
    {
        #region CONFIG_FIELDS
        public DialogueEncounter dialogueToTrigger;
        public TagList dialogueToTriggerByTags;
        #endregion CONFIG_FIELDS

        private bool triggerOnGameplayStarted;
        private Entity playerEntity;
        private string UniqueName;
        
        private DorvinoBusSystem.FrameEventCallback OnGameplayStarted_cb;

        public override void GetReferences()
        {
            // Includes the instance ID so each instance polls under its own name.
            UniqueName = "TriggerDialogueWhenPSpawns" + GetInstanceID().ToString();

            // Cached once so OnUpdate does not create a new delegate every frame.
            this.OnGameplayStarted_cb = new DorvinoBusSystem.FrameEventCallback(this.OnGameplayStarted);

            base.GetReferences();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.SpawnPointActivated:
                    OnSpawnPointActivated(eventArgs);
                    break;
                default:
                    break;
            }
        }

        public override void OnUpdate()
        {
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GameplayStart, UniqueName, this.OnGameplayStarted_cb);
            }

            base.OnUpdate();
        }


        private void OnGameplayStarted(DorvinoEventArgs eventArgs)
        {
            // Runs only after a spawn point activation; a GameplayStart handled before that does
            // nothing.
            if (!triggerOnGameplayStarted) return;

            triggerOnGameplayStarted = false;

            // A directly assigned encounter takes precedence and the tag search is skipped.
            if (this.dialogueToTrigger != null)
            {
                dialogueToTrigger.Entity.PostSelfEvent(DorvinoEvents.InteractedWith, new InteractedWithEventArgs { SourceEntity = this.playerEntity });
                return;
            }
            if (dialogueToTriggerByTags.Count >= 0)
            {
                var parent = DorvinoRoom.GetParentRoom(transform);
                var encounters = parent.GetComponentsInChildren<DialogueEncounter>();

                foreach(var e in encounters)
                {
                    // Every matching encounter receives the event, so several dialogues can start
                    // at once.
                    if(e.Entity.HasAllTags(dialogueToTriggerByTags))
                    {
                        e.Entity.PostSelfEvent(DorvinoEvents.InteractedWith, new InteractedWithEventArgs { SourceEntity = this.playerEntity });
                    }
                }
            }
        }

        private void OnSpawnPointActivated(DorvinoEventArgs eventArgs)
        {
            // The args must be EntityRefEventArgs; other types leave args null and the next line
            // throws.
            EntityRefEventArgs args = eventArgs as EntityRefEventArgs;
            playerEntity = args.entity;
            this.triggerOnGameplayStarted = true;
        }
    }
}
