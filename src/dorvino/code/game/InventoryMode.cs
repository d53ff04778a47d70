namespace dorvino.code.game
{
    /// <summary>
    /// Which items an inventory table shows. The tab cycling code relies on the numbers: magic
    /// items 1, crafting 4, talismans 5, all gift items 6, runes 10.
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
