/*
 * Lists combat moves and keys each asset by the Name in the move's Settings.
 */
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class CombatMovesLibrary : ResourceContentTypeLibrary<CombatMove>
    {
        protected override string GetAssetId(CombatMove item)
        {
            return item.Settings.Name;
        }
    }
}
