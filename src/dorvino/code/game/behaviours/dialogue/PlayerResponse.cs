namespace dorvino.code.game.behaviours.dialogue
{
    /// <summary>
    /// Raised when the player confirms a dialogue choice: its index (-1 for the leave option) and
    /// whether that choice could be taken.
    /// </summary>
    public delegate void PlayerResponse(int index, bool choiceInteractable);
}
