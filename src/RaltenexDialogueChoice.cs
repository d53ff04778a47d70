/// <summary>
/// One choice: display text plus an untyped payload carried as object.
/// </summary>
public struct RaltenexDialogueChoice
{
    public string Text;
    public object Data;
}
