/// <summary>
/// Separates plain dialogue from a choice prompt; values are implicit, zero and one.
/// </summary>
public enum RaltenexDialogType
{
    Dialogue,
    Choice
}
