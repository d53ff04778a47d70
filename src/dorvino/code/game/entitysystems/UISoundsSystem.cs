/*
 * Plays interface sound effects on request. Each frame it drains PlayUISound events and maps the
 * UISfx id in each to one of the FMOD event paths assigned in the inspector. It then hands that
 * path to the shared audio helper. Ids without a case here go through with an empty path.
 */
using Rewired;
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using static dorvino.code.engine.systems.DorvinoBusSystem;

namespace dorvino.code.game.entitysystems
{
    public class UISoundsSystem : DorvinoSystem
    {
        #region Params
        /// <summary>
        /// EventRef lets the inspector pick these strings from the FMOD event list; at run time
        /// they are plain strings.
        /// </summary>
        [Header("Menu Sound Clips"), FMODUnity.EventRef]
        public string MenuMove;
        [FMODUnity.EventRef]
        public string MenuConfirm;
        [FMODUnity.EventRef]
        public string MenuCancel;
        [FMODUnity.EventRef]
        public string MenuUnavailable;

        [Header("Radial Wheel Sound Clips"), FMODUnity.EventRef]
        public string RadialWheelOpen;
        [FMODUnity.EventRef]
        public string RadialWheelClose;

        [Header("Speech Bubble"), FMODUnity.EventRef]
        public string SpeechBubbleOpen;
        [FMODUnity.EventRef]
        public string SpeechBubbleClose;

        [Header("Luck & Magic"), FMODUnity.EventRef]
        public string LuckUseable;
        [FMODUnity.EventRef]
        public string LuckNotAvailable;

        [Header("Standard Interactions"), FMODUnity.EventRef]
        public string InteractionPromptActivated;

        #endregion

        #region DataMembers
        /// <summary>
        /// Created once in Start, so each frame passes the same delegate to the bus.
        /// </summary>
        FrameEventCallback PlayUISound_cb;

        #endregion

        #region DorvinoSystemInterface
        private void Start()
        {
            PlayUISound_cb = PlayUISound;
        }


        protected override void OnUpdate()
        {
            var bus = Globals.Instance.Events;

            // ui_sound_system is passed as this system's identifier alongside the callback.
            bus.ProcessPersistentEvents(DorvinoEvents.PlayUISound,
                "ui_sound_system",
                PlayUISound_cb);
        }
        #endregion

        #region Events
        void PlayUISound(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as UISoundEventArgs;
            // Stays empty for an id with no case below, and that empty value is still passed to
            // the helper.
            var soundValue = string.Empty;
            switch (args.UiSoundID)
            {
                case UISfx.MenuConfirm:
                    soundValue = MenuConfirm;
                    break;
                case UISfx.MenuMove:
                    soundValue = MenuMove;
                    break;
                case UISfx.MenuCancel:
                    soundValue = MenuCancel;
                    break;
                case UISfx.MenuUnavailable:
                    soundValue = MenuUnavailable;
                    break;
                case UISfx.RadialWheelOpen:
                    soundValue = RadialWheelOpen;
                    break;
                case UISfx.RadialWheelClose:
                    soundValue = RadialWheelClose;
                    break;
                case UISfx.InteractionPromptActivated:
                    soundValue = InteractionPromptActivated;
                    break;
                case UISfx.SpeechBubbleOpen:
                    soundValue = SpeechBubbleOpen;
                    break;
                case UISfx.SpeechBubbleClose:
                    soundValue = SpeechBubbleClose;
                    break;
                case UISfx.LuckUseable:
                    soundValue = LuckUseable;
                    break;
                case UISfx.LuckNotAvailable:
                    soundValue = LuckNotAvailable;
                    break;
            }

            // No GameObject is passed, and both flags are true for every UI sound.
            DorvinoAudioHelper.TryPlaySoundWithID(soundValue, (GameObject)null, true, true);
        }

        #endregion
    }
}
