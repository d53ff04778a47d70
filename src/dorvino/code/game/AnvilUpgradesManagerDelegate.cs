namespace dorvino.code.game
{
    /// <summary>
    /// The screen that opened the anvil upgrades menu, told when that menu closes.
    /// </summary>
    public interface AnvilUpgradesManagerDelegate
    {
        void AnvilUpgradesScreenClosed();
    }
}
