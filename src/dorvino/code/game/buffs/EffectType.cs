namespace dorvino.code.game.buffs
{
    /// <summary>
    /// Permanent buffs survive BuffHolder.RemoveAllActiveBuffs; every other buff is removed.
    /// </summary>
    public enum EffectType
    {
        EffectTypeTemporary,
        EffectTypePermanent
    }
}
