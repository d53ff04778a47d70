/*
 * Chapter category: main quest, secondary, or one-shot.
 */
namespace dorvino.code.game.scriptable_objects.narrative {
    public enum ChapterType {
        MainQuest,
        Secondary,
        OneShot
    }
}
