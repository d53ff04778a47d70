/// <summary>
/// Overlay screens from title to story, ending with an unknown value; numbering is implicit.
/// </summary>
public enum RaltenexOverlayState
{
    RaltenexOverlatStateTitle,
    RaltenexOverlayStateMenu,
    RaltenexOverlayStateGame,
    RaltenexOverlayStateLoading,
    RaltenexOverlayStateStory,
    RaltenexOverlayStateUnknown
}
