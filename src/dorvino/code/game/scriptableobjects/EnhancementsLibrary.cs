/*
 * Lists enhancement definitions using the default name-based lookup.
 */
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class EnhancementsLibrary : ContentTypeLibrary<EnhancementDefinition>
    {
    }
}
