/*
 * Keeps loot drop configs that are looked up by asset name.
 */
namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class LootConfigLibrary : ContentTypeLibrary<LootDropConfig>
    {
        /// <summary>
        /// A null entry is skipped rather than matched.
        /// </summary>
        protected override bool HasId(LootDropConfig config, string id)
        {
            if (config == null)
            {
                return false;
            }

            return config.name == id;
        }
    }
}
