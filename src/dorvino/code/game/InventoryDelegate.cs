/*
 * Declares the abstract callbacks that a component handling inventory cells must implement. Each
 * item kind has a selected callback and a clicked callback. The clicked ones also pass the item's
 * identity, as a Weapon for hammers and tools and as a string ID for the other kinds. Boolean
 * queries report crafting state by ID, and two filters decide which items and weapons get added.
 */
using UnityEngine;
using dorvino.code.game.items;
using dorvino.code.game.user_data;

namespace dorvino.code.game
{
    public abstract class InventoryDelegate : MonoBehaviour
    {
        public abstract void HammerCellSelected(UINavigationElementInventoryItem cell);
        public abstract void OreCellSelected(UINavigationElementInventoryItem cell);
        public abstract void EnhancementCellSelected(UINavigationElementInventoryItem cell);
        public abstract void ToolCellSelected(UINavigationElementInventoryItem cell);
        public abstract void MagicItemCellSelected(UINavigationElementInventoryItem cell);
        public abstract void TalismanCellSelected(UINavigationElementInventoryItem cell);
        public abstract void RuneCellSelected(UINavigationElementInventoryItem cell);

        /// <summary>
        /// Unlike the other selection callbacks, this one is given no cell.
        /// </summary>
        public abstract void PlaceholderCellSelected ();

        public abstract void OreCellClicked(UINavigationElementInventoryItem cell, string oreID);
        public abstract void EnhancementCellClicked(UINavigationElementInventoryItem cell, string enhancementID);
        public abstract void HammerCellClicked(UINavigationElementInventoryItem cell, Weapon hammer);
        public abstract void ToolCellClicked(UINavigationElementInventoryItem cell, Weapon tool);
        public abstract void MagicItemCellClicked (UINavigationElementInventoryItem cell, string magicItemID);
        public abstract void TalismanCellClicked (UINavigationElementInventoryItem cell, string talismanID);
        public abstract void RuneCellClicked (UINavigationElementInventoryItem cell, string runeID);

        /// <summary>
        /// These queries take only the ID, so an implementation answers them from its own crafting
        /// state.
        /// </summary>
        public abstract bool OreIsEquipedInCrafting(string oreID);
        public abstract bool EnhancementIsEquipedInCrafting(string enhancementID);
        public abstract bool EnhancementIsAvailableForWeapon(string enhancementID);
        public abstract bool RuneIsEquipedInCrafting(string runeID);

        public abstract void MouseEntered(UINavigationElementInventoryItem cell);
        public abstract void MouseExit(UINavigationElementInventoryItem cell);

        /// <summary>
        /// Items and weapons have separate filters because weapons are handled as Weapon objects
        /// rather than Item objects.
        /// </summary>
        public abstract bool ShouldAddItem(Item itemToBeAdded);
        public abstract bool ShouldAddWeapon(Weapon itemToBeAdded);
    }
}
