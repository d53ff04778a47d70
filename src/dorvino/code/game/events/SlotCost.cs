namespace dorvino.code.game.events
{
    /// <summary>
    /// One price line of a repair or salvage: CostValue of the item CostItemType ("kopek" for
    /// coins), shown with the icon CostIconID.
    /// </summary>
    [System.Serializable]
    public class SlotCost
    {
        public string CostIconID;
        public string CostItemType;
        public int CostValue;
    }
}
