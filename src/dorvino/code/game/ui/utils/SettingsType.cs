/*
 * Serializable keys for user settings, including vibration, display, audio channels and content
 * toggles; None is the zero default.
 */
using System;

namespace dorvino.code.game.ui.utils {
    [Serializable]
    public enum SettingsType {
        None,
        Vibration,
        Windowed,
        Details,
        AudioEffects,
        AudioMusic,
        AudioVoices,
        GameBlood,
        GameReligion,
        HideUI,
        HideDialogueAvatars,
        AutoAim,
        GameSpiders
    }
}
