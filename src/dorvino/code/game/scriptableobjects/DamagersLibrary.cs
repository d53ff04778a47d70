/*
 * Lists damagers and keys each asset by its DamagerName.
 */
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class DamagersLibrary : ResourceContentTypeLibrary<DamagerID>
    {
        protected override string GetAssetId(DamagerID item)
        {
            return item.DamagerName;
        }
    }
}
