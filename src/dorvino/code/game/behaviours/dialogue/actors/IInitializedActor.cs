namespace dorvino.code.game.behaviours.dialogue.actors
{
    /// <summary>
    /// An actor that a conversation initializes before using it.
    /// </summary>
    public interface IInitializedActor
    {
        void Init();
    }
}
