namespace dorvino.code.game.combat.moves
{
    /// <summary>
    /// The input that turns a parry into a dash.
    /// </summary>
    public enum DashInputType
    {
        DashInputTypeOnRelease,
        DashInputTypeOnDoubleTap,
        DashInputTypeOnParry
    }
}
