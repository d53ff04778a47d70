namespace dorvino.code.game.behaviours.dialogue.triggers
{
    /// <summary>
    /// An object that a conversation can trigger; the parameters say what to do.
    /// </summary>
    public interface ITrigger
    {
        void Trigger(params string[] parameters);
    }
}
