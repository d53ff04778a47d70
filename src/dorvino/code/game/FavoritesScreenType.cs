namespace dorvino.code.game
{
    /// <summary>
    /// Whether the favourites wheel is opened to pick an item or to store a new one.
    /// </summary>
    public enum FavoritesScreenType
    {
        FavoritesScreenTypeSelectItem,
        FavoritesScreenTypeAddItem
    }
}
