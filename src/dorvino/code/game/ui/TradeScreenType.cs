namespace dorvino.code.game.UI
{
    /// <summary>
    /// What the gift and trade inventory screen is opened for.
    /// </summary>
    public enum TradeScreenType
    {
        InventoryScreenTypeSingleGift,
        InventoryScreenTypeMultipleGift,
        InventoryScreenTypeTrade
    }
}
