/*
 * Inspector data for a vendor: item entity tags, a sellable item count the inspector limits to
 * 1–3, and a Monday charm price factor, 1.5 by default.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.components
{
    class VendorData : DorvinoComponent
    {
        [Header("Items entity tags")]
        public TagList ItemTags;

        [Range(1, 3)]
        [Header("Number of sellable items")]
        public int NrItems;

        [Header("Monday charm price effect")]
        public float MondayCharmEffect = 1.5f;
    }
}
