namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Shape of the aiming trail drawn from the player to the cursor.
    /// </summary>
    public enum CursorTrailType
    {
        Straight,
        Circle
    }
}
