/*
 * Lists damager effect assets using the default name-based lookup.
 */
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class DamagerEffectsLibrary : ContentTypeLibrary<DamagerEffect>
    {
    }
}
