namespace dorvino.code.game.behaviours.dialogue.actors
{
    /// <summary>
    /// An actor that a conversation or a trigger area can set off, with optional parameters.
    /// </summary>
    public interface ITriggeredActor
    {
        void Trigger(params string[] parameters);
    }
}
