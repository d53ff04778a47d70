namespace dorvino.code.game.behaviours.dialogue
{
    /// <summary>
    /// How a defeated boss moves to its dialogue spot.
    /// </summary>
    public enum BossMovementType
    {
        Jump,
        Run
    }
}
