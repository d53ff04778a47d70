/*
 * Plain data describing a chest's contents and holds no logic. It lists fixed item and consumable
 * ids and weighted random items. It also sets a count of random consumables picked by tags, plus
 * separate spawn delays for items and consumables.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.components
{
    class ChestData : DorvinoComponent
    {
        [Header("Specific items")]
        public string[]              Items;
        [Header("Random items")]
        public ItemDropProbability[] RandomItems;

        [Header("Specific consumables")]
        public string[]              Consumables;
        [Header("Random consumables")]
        [Range(0, 5)]
        public int                   NrRandomConsumables;
        public TagList               RandomConsumableTags;

        [Header("Spawn delay")]
        public float                 DelayItems = 0;
        public float                 DelayConsumables = 0;

    }
}
