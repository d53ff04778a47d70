/// <summary>
/// The anvil upgrade a crafting slot stands for. The game names no value of it yet.
/// </summary>
public enum AnvilUpgradesTypes
{
}
