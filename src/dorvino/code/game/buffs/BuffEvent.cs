namespace dorvino.code.game.buffs
{
    /// <summary>
    /// What a BuffHolder reports to its buffs. Update is sent once per frame.
    /// </summary>
    public enum BuffEvent
    {
        HasTouchedOther,
        HasTouchedAnything,
        WasHit,
        HasHitOther,
        BadLuckIncreased,
        BadLuckDecreased,
        HasKilledOther,
        HasDealtCritical,
        HasKilledEnemy,
        UsedDodge,
        Moved,
        Update,
        EntitySpawned
    }
}
