namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// How a spawned effect is turned toward the attack direction.
    /// </summary>
    public enum VFXOrientation
    {
        Full360,
        LeftRight,
        Random
    }
}
