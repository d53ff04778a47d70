/*
 * Setting values, either On/Off switches or Low, Medium and High levels.
 */
using System;

namespace dorvino.code.game.ui.utils {
    [Serializable]
    public enum SettingsValue {
        On,
        Off,
        Low,
        Medium,
        High
    }
}
