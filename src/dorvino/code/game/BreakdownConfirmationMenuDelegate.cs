namespace dorvino.code.game
{
    /// <summary>
    /// Receives the player's answer from the breakdown confirmation menu.
    /// </summary>
    public interface BreakdownConfirmationMenuDelegate
    {
        void ConfirmBreakdown();
        void CancelBreakdown();
    }
}
