/*
 * Where a prompt is used: UI, dialogue, or the world.
 */
namespace dorvino.code.game.scriptableobjects.datatypes
{
    public enum PromptUsage
    {
        UI,
        Dialogue,
        World
    }
}
