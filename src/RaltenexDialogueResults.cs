/// <summary>
/// Dialogue outcome whose selection is nullable, so null means no choice is stored.
/// </summary>
public struct RaltenexDialogueResults
{
    public RaltenexDialogueChoice? PlayerSelection;
}
