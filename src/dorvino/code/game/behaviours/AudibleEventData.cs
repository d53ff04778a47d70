namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Maps an audible event (and its parameter) of an entity to the sound played for it; an
    /// empty SoundEventId plays nothing.
    /// </summary>
    [System.Serializable]
    public class AudibleEventData
    {
        public string AudibleEventId;
        public string Parameter;
        public string SoundEventId;
    }
}
