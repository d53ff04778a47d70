/// <summary>
/// What the story does once a chapter has ended.
/// </summary>
public enum ChapterEndOptions
{
    ShowChapterSelection,
    GoToCrossroads,
    AutoAdvance,
    GoToVillage,
    GoToLeshyVillage
}
