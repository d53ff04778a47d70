/*
 * Holds the chapter definition that a chapter selection should go to.
 */
using dorvino.code.game.scriptable_objects.narrative;

public class ChapterSelectData
{
    public ChapterDefinition GoToChapter;
}
