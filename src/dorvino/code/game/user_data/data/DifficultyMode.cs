/*
 * Serializable difficulty choice; Default is the zero value.
 */
using System;

namespace dorvino.code.game.user_data.data {
    [Serializable]
    public enum DifficultyMode {
        Default,
        StoryMode,
        HardcoreMode
    }
}
