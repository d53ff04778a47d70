/*
 * Holds a selected chapter mod together with the chapter definition to go to.
 */
using dorvino.code.game.scriptable_objects.narrative;

public class ChapterModsChoiceData
{
    public ChapterMod SelectedMod;
    public ChapterDefinition GoToChapter;
}
