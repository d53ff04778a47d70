/*
 * Shows the character's bad luck as two mirrored fill images and an animated icon. The icon's idle
 * and blink animations step through levels 0 to 4 by ratio. SetStats supplies the stats, and
 * GetReferences must run before Update because it caches the playback component and the blink
 * callback. Each Update consumes BadLuckChanged events to play a blink, eases both fills toward
 * the ratio, and posts the idle loop when the level changes. When a blink completes, the entity
 * event handler returns the icon to the current idle.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.ui.menus;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
namespace dorvino.code.engine.ui.menus
{
    internal class UIBadLuckIndicator : DorvinoBehaviour
    {
        public Image LeftBadLuckIndicator;
        public Image RightBadLuckIndicator;
        public Entity BadLuckPlayback;
        CharacterStats zaldezoStats;
        public float XPFillSpeed = 0.3f;
        float updatetimelapse = 0f;
        string UniqueName = "UIBadLuckIndicator";
        AnimationPlayback animPlayback;
        /// <summary>
        /// Created once in GetReferences, so the same delegate is handed to the event bus every
        /// frame.
        /// </summary>
        private systems.DorvinoBusSystem.FrameEventCallback HandleBlinkEvent_cb;
        /// <summary>
        /// The current blink and idle names. UpdateIcon changes them, and idleLevel also records
        /// which level was last chosen.
        /// </summary>
        string blinkLevel = "blink_level1";
        string idleLevel = "idle_level1";

        public override void GetReferences()
        {
            base.GetReferences();
            animPlayback = BadLuckPlayback.GetComponent<AnimationPlayback>();
            BadLuckPlayback.RegisterForEvents(OnEntityEvents);

            HandleBlinkEvent_cb = HandleBlinkEvent;
            // Sets the starting idle only if stats were already supplied; with no stats UpdateIcon
            // returns false.
            if(UpdateIcon())
                BadLuckPlayback.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = idleLevel, Loop = true, DoNothingIfSameAnimation = true });
        }

        public override void OnDestroy()
        {
            BadLuckPlayback.UnregisterFromEvents(OnEntityEvents);
            base.OnDestroy();
        }

        public void SetStats(CharacterStats stats)
        {
            zaldezoStats = stats;
        }

        void Update()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.BadLuckChanged, UniqueName, HandleBlinkEvent_cb);
            // With no stats the target is 0 and the whole fill block is skipped.
            var trueCurrentValue = zaldezoStats ? zaldezoStats.BadLuckRatio : 0f;
            if (zaldezoStats && LeftBadLuckIndicator.fillAmount != trueCurrentValue)
            {
                // The lerp fraction accumulates across frames, so the approach speeds up. For
                // example, with XPFillSpeed 0.3 and 0.1 s frames, the fraction goes 0.03, 0.06,
                // 0.09 and so on until the fill catches up.
                updatetimelapse += DorvinoTime.GetElapsedTime() * XPFillSpeed;
                float lerpValue = Mathf.Lerp(LeftBadLuckIndicator.fillAmount, trueCurrentValue,
                    updatetimelapse);
                LeftBadLuckIndicator.fillAmount = lerpValue;
                RightBadLuckIndicator.fillAmount = lerpValue;

                // When rising, the fill snaps once it reaches the target. When falling, the lerped
                // value is already at or above the target, so the fill drops straight to it on the
                // first frame and the fraction resets.
                if (LeftBadLuckIndicator.fillAmount >= trueCurrentValue)
                {
                    LeftBadLuckIndicator.fillAmount = trueCurrentValue;
                    RightBadLuckIndicator.fillAmount = trueCurrentValue;
                    updatetimelapse = 0;
                }

                // Level changes are only checked while the fill is still moving.
                if (UpdateIcon())
                    BadLuckPlayback.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = idleLevel, Loop = true, DoNothingIfSameAnimation = true });
            }
        }

        /// <summary>
        /// Maps the ratio to a level: 1 or more gives 4, 0.66 or more gives 3, 0.33 or more gives
        /// 2, and any positive ratio or bad luck gives 1. Bad luck of exactly zero gives 0. It
        /// returns true only when the level differs from the stored one, after storing the new
        /// names and the default animation. For example, a ratio of 0.5 at level 1 switches to
        /// level 2 and returns true, and the same ratio on the next call returns false.
        /// </summary>
        private bool UpdateIcon()
        {
            if(zaldezoStats == null)
                return false;
            var badLuckRatio = zaldezoStats.BadLuckRatio;
            var luckStat = zaldezoStats.CurrentBadLuck;

            if(badLuckRatio >= 1.0f)
            {
                // Level 4 keeps the previous blink name; HandleBlinkEvent plays no blink while the
                // ratio is exactly 1.
                if(idleLevel != "idle_level4")
                {
                    idleLevel = "idle_level4";
                    animPlayback.defaultAnimationName = "idle_level4";
                    return true;
                }
            }
            else if(badLuckRatio >= 0.66f)
            {
                if(idleLevel != "idle_level3")
                {
                    blinkLevel = "blink_level3";
                    idleLevel = "idle_level3";
                    animPlayback.defaultAnimationName = "idle_level3";
                    return true;
                }
            }
            else if(badLuckRatio >= 0.33f)
            {
                if(idleLevel != "idle_level2")
                {
                    blinkLevel = "blink_level2";
                    idleLevel = "idle_level2";
                    animPlayback.defaultAnimationName = "idle_level2";
                    return true;
                }
            }
            else if(badLuckRatio > 0f || luckStat > 0f)
            {
                if(idleLevel != "idle_level1")
                {
                    blinkLevel = "blink_level1";
                    idleLevel = "idle_level1";
                    animPlayback.defaultAnimationName = "idle_level1";
                    return true;
                }
            }
            else if (luckStat == 0f)
            {
                if (idleLevel != "idle_level0")
                {
                    blinkLevel = "blink_level0";
                    idleLevel = "idle_level0";
                    animPlayback.defaultAnimationName = "idle_level0";
                    return true;
                }
            }
            return false;
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var args = eventArgs as AnimationEventArgs;
                // Only the blink animations are followed; on their Complete event the icon goes
                // back to the current idle loop.
                if (args.AnimationName == "blink_level0" || args.AnimationName == "blink_level1" || args.AnimationName == "blink_level2" || args.AnimationName == "blink_level3")
                {
                    if (args.AnimationEvent == "Complete")
                        BadLuckPlayback.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = idleLevel, Loop = true, DoNothingIfSameAnimation = true });
                }
            }
        }

        /// <summary>
        /// Runs for each BadLuckChanged event consumed in Update. It plays the current blink and a
        /// sound unless the ratio is exactly 1.
        /// </summary>
        private void HandleBlinkEvent(DorvinoEventArgs eventArgs)
        {
            // Assumes SetStats has been called; it dereferences zaldezoStats without a check.
            if(zaldezoStats.BadLuckRatio != 1.0f)
            { 
            BadLuckPlayback.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = blinkLevel, Loop = true, DoNothingIfSameAnimation = true });
            DorvinoAudioHelper.TryPlaySoundWithID("event:/ui/gain_bad_luck");
            }
        }
    }
}
