namespace dorvino.code.game
{
    /// <summary>
    /// The screen that opened a details screen, asked to hide it again.
    /// </summary>
    public interface DetailsScreenDelegate
    {
        void HideDetailsScreen();
    }
}
