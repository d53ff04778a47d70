namespace dorvino.code.game
{
    /// <summary>
    /// Told by the difficulty selection screen whether a difficulty was chosen or the screen was
    /// closed.
    /// </summary>
    public interface DifficultySelectionManagerDelegate
    {
        void DifficultyWasChosen();
        void DifficultyWasClosed();
    }
}
