/*
 * Turns an interactable exit into a chapter-travel point, driven by the InteractedWith self event.
 * If a required chapter is unfinished, travel is refused. Otherwise an unlucky player is sent into
 * the Likho ambush room, or the story advances, the active chapter may end, the game saves and
 * CrossroadsAction goes to the chapter-end handler. The interacting entity's PlayerController is
 * cached so later paths can re-enable it. A persistent GameplayStart event, polled every update
 * under a per-instance key, runs CancelTravel to reactivate the prompt and player control.
 * GetReferences supplies the key and the callback that OnUpdate passes on.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Events;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    public class OpenCrossroadUIBehaviour : DorvinoBehaviour {
        public ChapterEndOptions CrossroadsAction = ChapterEndOptions.GoToCrossroads;
        public bool RequiresChapterFinished;
        public bool EndsCurrentChapter;
        public bool ShowEndConversation;
        public float ThinkOutLoudScale = 1f;
        public bool IgnoreBadLuckAmbush = false;

        /// <summary>
        /// GetReferences replaces this with the instance ID appended, so each exit processes
        /// persistent GameplayStart events under its own key. For example, instance ID -1234 gives
        /// OpenCrossroadUIBehaviour-1234.
        /// </summary>
        private string UniqueName = "OpenCrossroadUIBehaviour";

        private InteractionPrompt prompt;
        /// <summary>
        /// Cached from the interacting entity on InteractedWith and null until the first
        /// interaction, which is why CancelTravel and GoToAmbush test it before re-enabling it.
        /// </summary>
        private PlayerController playerController;
        private DorvinoBusSystem.FrameEventCallback OnGameplayStart_cb;

        public override void GetReferences() {
            base.GetReferences();

            prompt = GetComponent<InteractionPrompt>();
            UniqueName = "OpenCrossroadUIBehaviour"+ GetInstanceID();
            // The method group becomes a delegate once here, instead of on every OnUpdate call.
            OnGameplayStart_cb = OnGameplayStart;

            MinimapIconMarker minimapMarker = GetComponent<MinimapIconMarker>();
            // An exit without its own marker gets one showing the Exit icon; an existing marker
            // keeps its configured icon.
            if (minimapMarker == null) {
                minimapMarker = gameObject.AddComponent<MinimapIconMarker>();
                minimapMarker.MinimapIcon = MinimapIconType.Exit;
            }
        }

        public override void OnUpdate() {
            base.OnUpdate();

            if (!Globals.Instance) {
                return;
            }

            // Each frame, persistent GameplayStart events are processed under this instance's
            // UniqueName and delivered to OnGameplayStart, which restores the prompt and player
            // control.
            Globals.Instance.Events.ProcessPersistentEvents(
                DorvinoEvents.GameplayStart,
                UniqueName,
                OnGameplayStart_cb
            );
        }

        void OnGameplayStart(DorvinoEventArgs eventArgs) {
            CancelTravel();
        }

        void CancelTravel() {
            if (prompt) {
                prompt.Activate(true);
            }

            if (playerController) {
                playerController.enabled = true;
            }
        }

        void GoToAmbush(Entity entity)
        {
            if (playerController)
            {
                playerController.enabled = true;
            }

            // Moves the player to the room spawn point named LikhoAmbushSpawnPoint instead of
            // ending the chapter; no save is posted on this path.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.TransitionToAnotherRoom, new TransitionToAnotherRoomEventArgs
            {
                Entity = entity,
                SpawnPointName = "LikhoAmbushSpawnPoint"
            });
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId) {
                case DorvinoEvents.InteractedWith:
                    InteractedWithEventArgs args = eventArgs as InteractedWithEventArgs;
                    Entity entity = args.SourceEntity;
                    playerController = entity.GetComponent<PlayerController>();

                    // Check if this travel location requires a finished chapter
                    if (RequiresChapterFinished &&
                        !DorvinoGame.CurrentGame.Narrative.IsActiveChapterFinished()) {
                        if (entity != null) {
                            entity.PostSelfEvent(DorvinoEvents.ThinkOutLoud, new ThinkOutLoudEventArgs {
                                TextKey = "Dialogue.Zaldezo.QuestNotFinished",
                                ThinkerName = entity.EntityName,
                                ThoughtOrigin = transform.position,
                                DistanceToForget = 3,
                                TimeToForget = 2,
                                StaticPosition = false,
                                ScaleMultiplier = ThinkOutLoudScale
                            });
                        }
                        // Re-enables the prompt and the player controller so play continues in
                        // this level; the return skips the flag, save and chapter-end steps below.
                        CancelTravel();
                        return;
                    }

                    //check if Zaldezo will be ambushed by the Lich's minion when traveling
                    if (!IgnoreBadLuckAmbush)
                    {
                        bool badLuckAmbush = false;
                        MapData activeMap = DorvinoGame.CurrentGame.MapTransition.CurrentMapData;
                        // An ambush is possible only when a current map exists and does not set
                        // IgnoreLikhoAmbush; a null map means no ambush.
                        badLuckAmbush = activeMap != null && !activeMap.IgnoreLikhoAmbush;

                        bool zaldezoIsUnlucky = false;
                        if (entity != null)
                        {
                            CharacterStats stats = entity.GetComponent<CharacterStats>();
                            // A missing CharacterStats counts as not unlucky.
                            zaldezoIsUnlucky = stats != null ? stats.IsUnlucky : false;
                        }

                        // Both conditions must hold; an unlucky player on a map with
                        // IgnoreLikhoAmbush set travels normally.
                        if (zaldezoIsUnlucky && badLuckAmbush)
                        {
                            GoToAmbush(entity);
                            return;
                        }
                    }
                    

                    // Update query flags when exiting the level through the gate
                    // for quest track
                    if (EndsCurrentChapter || RequiresChapterFinished) {
                        DorvinoGame.CurrentGame.Narrative.AdvanceStoryEventsTick();

                        //this is because Zaldezo may have given money to 
                        //somehow be able to exit the mine level
                        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("give_bread", "true");
                        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("CampCrowPaidNow", "no");
                        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("refresh_merchant", "true");
                    }

                    if (EndsCurrentChapter) {
                        // Runs after the story tick and world flag updates, and only for exits
                        // flagged EndsCurrentChapter; RequiresChapterFinished alone gets the
                        // updates but not the chapter end.
                        DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
                    }

                    // Every interaction that is neither refused nor ambushed saves and then hands
                    // CrossroadsAction to the chapter-end handler, whether or not the chapter was
                    // ended above.
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.SaveGame, null);
                    DorvinoGame.Stories.HandleChapterEnd(CrossroadsAction);
                    break;
            }
        }
    }
}
