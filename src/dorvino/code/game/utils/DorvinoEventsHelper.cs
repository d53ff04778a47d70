using Rewired;
using dorvino.code.game.behaviours;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.enums;
using UnityEngine;
using dorvino.code.game.scriptableobjects.datatypes;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Static shortcuts that wrap the numeric event IDs and their argument types, so callers don't
    /// repeat them.
    /// </summary>
    public static class DorvinoEventsHelper
    {
        // this is  a convenient helper but it's still a valid trick :)
        public static void PostEventS(uint eventID, DorvinoEventArgs args = null)
        {
            // When Globals.Instance is null, the event is dropped and a warning is logged. Nothing
            // is thrown.
            if (Globals.Instance != null)
            {
                Globals.Instance.Events.PostPersistentEvent(eventID, args);
            }
            else
            {
                DorvinoDebug.LogWarning("Trying to post event without Globals.Instance. EventId: " + eventID.ToString());
            }
        }

        public static void PostUISoundEvent(UISfx soundId)
        {
            // Unlike PostEventS, a missing Globals drops the sound with no warning.
            if (Globals.Instance != null)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.PlayUISound, new UISoundEventArgs()
                {
                    UiSoundID = soundId
                });
            }
        }

        public static void PostAddMenuEvent(PlayerController pc,
            string menuName,
            DorvinoEventArgs overrideArgs = null,
            bool isFirstMenu = false)
        {
            // When overrideArgs is given, pc, menuName and isFirstMenu are ignored.
            if (overrideArgs != null)
            {
                PostEventS(DorvinoEvents.AddMenu, overrideArgs);
            }
            else
            {
                PostEventS(DorvinoEvents.AddMenu,
                    new UIRequestedEventArgs
                    {
                        MenuName = menuName
                        , PlayerController = pc
                        , IsFirstMenu = isFirstMenu
                    }
                );
            }
        }

        public static void ChangeAnimation(this Entity entity,
            string animation,
            bool loop = false,
            float timeScale = 1f,
            bool doNothingIfSameAnimation = false,
            bool overrideDeathAnimation = false)

        {
            // This goes through the entity's own PostSelfEvent, not the global event queue.
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, 
                new AnimationChangingEventArgs()
                {
                    AnimationName = animation,
                    Loop = loop,
                    TimeScale = timeScale,
                    DoNothingIfSameAnimation = doNothingIfSameAnimation,
                    OverrideDeathAnimation = overrideDeathAnimation
                });
        }

        public static void ShakeCamera(ShakeType shakeType)
        {
            PostEventS(DorvinoEvents.ShakeCameraCustom, new CameraShakeEventArgs
            {
                Type = shakeType
            });
        }

        #region hints/tips

        /// <summary>
        /// Tries to show the tutorial, based on given key has been shown till the showCount
        /// Also stores this show back to the quest
        /// </summary>
        /// <param name="key"></param>
        /// <param name="showCount"></param>
        /// <returns>If tutorial should be shown or not</returns>
        private static bool ShouldShowTutorial(string key, int showCount)
        {
            // The flag holds the show count as a decimal string. A missing, empty or non-numeric
            // value counts as never shown.
            var flagValue = DorvinoGame.CurrentGame.WorldFlags.GetFlagState(key);
            var showTimes = 0;
            if (string.IsNullOrEmpty(flagValue) || !int.TryParse(flagValue, out showTimes))
            {
                showTimes = 0;
            }

            // we want to show it max showCount times
            if (showTimes >= showCount)
            {
                return false;
            }

            // The count is saved as soon as the check passes, so each passing call uses up one
            // show.
            showTimes++;
            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(key, showTimes.ToString());
            return true;
        }

        public static void IncreaseBadLuck(Entity entity, PlayerBadLuckController.BadLuckIncreaseType type)
        {
            entity.PostSelfEvent(DorvinoEvents.IncreaseBadLuck, new BadLuckTriggerEventArgs()
            {
                triggerType = type
            });
        }

        /// <summary>
        /// Plays a hint from localization, see type for tip display manager to see how tip is being displayed on screen
        /// </summary>
        /// <param name="textKey"></param>
        /// <param name="hintType"></param>
        public static void ShowGameplayHintText(string textKey, UITipDisplayManager.HintType hintType = UITipDisplayManager.HintType.GenericHint, int limitTimes = 0)
        {
            // in the past, there was no limit time, so hint was shown every time. 
            // now it will be controlled by whoever is calling this method
            if (limitTimes > 0 && !ShouldShowTutorial(textKey, limitTimes))
            {
                return;
            }

            // Gameplay hints, bad-luck hints and prompt hints all share event ShowGameTip. Only the fields
            // set on TipIndicatorEventArgs tell them apart.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowGameTip, new TipIndicatorEventArgs
            {
                hintType = hintType,
                hintTextKey = textKey
            });
        }

        public static void ShowBadLuckHint(string key, bool checkFlag = true, int showCount = 3)
        {
            // Here the limit is on by default. checkFlag false skips counting entirely. With
            // checkFlag true, a showCount of 0 or less never shows the hint.
            if (checkFlag && !ShouldShowTutorial(key, showCount))
            {
                return;
            }

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowGameTip, new TipIndicatorEventArgs
            {
                hintType = UITipDisplayManager.HintType.BadLuckHint,
                hintTextKey = key
            });
        }

        public static void ShowPromptHint(PlayerController pc,
            string uiAction,
            string ActionID,
            PromptUsage Usage,
            string hintPrefixKey,
            string hintTextKey,
            Pole AxisContribution = Pole.Positive,
            int limitTimesShown = 0)
        {
            // in the past, there was no limit time, so hint was shown every time. 
            // now it will be controlled by whoever is calling this method
            if (limitTimesShown > 0 && !ShouldShowTutorial(hintTextKey, limitTimesShown))
            {
                // The limit is counted per hintTextKey, so prompts sharing one text key also share
                // one count.
                return;
            }

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowGameTip, new TipIndicatorEventArgs
            {
                playerController = pc,
                buttonId = uiAction,
                Usage = Usage,
                hintPrefixKey = hintPrefixKey,
                hintTextKey = hintTextKey,
                ActionID = ActionID,
                ActionDirection = AxisContribution
            });
        }

        /// <summary>
        /// Updates the pathfinding grid with new blocked area bounds
        /// </summary>
        /// <param name="bounds"></param>
        public static void UpdatePathfindingGrid(Bounds bounds)
        {
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs
            {
                ColliderBounds = bounds
            });
        }

        #endregion
    }
}
