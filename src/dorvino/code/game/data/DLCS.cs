namespace dorvino.code.game.data
{
    /// <summary>
    /// The downloadable content a dialogue Check can ask about.
    /// </summary>
    public enum DLCS
    {
        Leshy,
        OnionKingdom
    }
}
