namespace dorvino.code.game
{
    /// <summary>
    /// Which items an inventory table shows. The tab cycling code steps through the members in
    /// this order and skips the ones a screen does not offer.
    /// </summary>
    public enum InventoryMode
    {
        InventoryModeTools,
        InventoryModeMagicItems,
        InventoryModeHammers,
        InventoryModeAllItems,
        InventoryModeCrafting,
        InventoryModeTalismans,
        InventoryModeAllGiftItems,
        InventoryModeEnhancement,
        InventoryModeOre,
        InventoryModeSalvageItems,
        InventoryModeRunes
    }
}
