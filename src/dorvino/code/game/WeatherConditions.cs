namespace dorvino.code.game
{
    /// <summary>
    /// The weather of a level; None is the default of a new level.
    /// </summary>
    public enum WeatherConditions
    {
        None,
        Snow,
        Rain
    }
}
