namespace dorvino.code.game
{
    /// <summary>
    /// Index of a character stat in CharacterStats. Body, Mind and Fate must stay at 0 to 2, and
    /// Num must stay last: it sizes the stat tables.
    /// </summary>
    public enum Stat
    {
        Body,
        Mind,
        Fate,
        MaxWillpower,
        MaxStamina,
        MaxBadLuck,
        Damage,
        StaminaRecoveryRate,
        XPValue,
        MaxXP,
        Weight,
        Speed,
        AttackSpeed,
        CriticalChance,
        Resistance,
        IncomingDamageMultiplier,
        IncomingDamageCriticalChanceBonus,
        StaminaCostMultiplier,
        StaminaDamagePassthroughMultiplier,
        XPGainMultiplier,
        MagicItemCostMultiplier,
        StaminaUsePassthroughMultiplier,
        SecondaryAttackCostMultiplier,
        LuckCostMultiplier,
        DamagersOnHitBonus,
        KopeksDropMultiplier,
        BodyPartsDropMultiplier,
        ProjectilesBonus,
        DodgeStaminaCostMultiplier,
        DodgeHitChance,
        HitChance,
        SprintSpeedMultiplier,
        SimultaneousSpawnedHammers,
        IncomingMeleeDamageMultiplier,
        SellPriceMultiplier,
        BuyPriceMultiplier,
        BackstabCriticalChance,
        Num
    }
}
