/*
 * Runs the crafting screen where the player picks a component for one slot. Given a slot type, it
 * shows the ore, enhancement or rune panel, refills that panel's inventory table and remembers
 * which cell is highlighted. The tables call back through the InventoryDelegate overrides to
 * report highlights and clicks. They also ask whether an item already sits in one of
 * CraftingManager's slots or fits the current blueprint. Confirming hands the highlighted item to
 * CraftingManager and refreshes the table's equipped markers; Clear and Back also go through
 * CraftingManager. UpdateForComponentsChoice should run before any confirm, because it sets
 * componentType and currentBlueprint.
 */
using System;
using UnityEngine;
using TMPro;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.ui;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.items;
using dorvino.code.game.user_data;

namespace dorvino.code.game
{
    /// <summary>
    /// Each table receives this object in ResetMenu, so every highlight, click and equip or
    /// availability query from the tables ends up in the overrides below.
    /// </summary>
    public class CraftingComponentsSelectionManager : InventoryDelegate
    {
		[Header("Crafting Manager")]
		public CraftingManager					CraftingManager;

        [Header("Table Managers")]
        public InventoryTableViewManager        OreTableManager;
        public InventoryTableViewManager        EnhancementsTableManager;
        public InventoryTableViewManager        RunesTableManager;

        [Header("Components Screens")]
        public GameObject                       OrePanel;
        public GameObject                       EnhancementsPanel;
        public GameObject                       RunesPanel;

        [Header("Navigation Controllers")]
        public UINavigationController           OreNavigationController;
        public UINavigationController           EnhancementsNavigationController;
        public UINavigationController           RunesNavigationController;

        [Header("Currently Selected")]
        public GameObject                       CurrentSelectedContainer;
        public UnityEngine.UI.Image             CurrentlySelectedItemThumbnail;
        public TextMeshProUGUI                  SelectedItemName;
		public TextMeshProUGUI					SelectedItemType;
		public TextMeshProUGUI                  SelectedItemDescription;

        [Header("Prompts")]
        public ControllerAwarePrompt            SelectComponent;
        public ControllerAwarePrompt            ClearComponent;
        public ControllerAwarePrompt            BackComponent;

        /// <summary>
        /// The slot being filled. UpdateForComponentsChoice reads its old value before overwriting
        /// it, to decide whether the panel's earlier highlight should be restored.
        /// </summary>
        private ComponentType                   componentType;
        private WeaponDefinition                currentBlueprint;
        /// <summary>
        /// The item under the highlight. It is null when nothing or a placeholder is highlighted,
        /// and OnSelect then does nothing.
        /// </summary>
        private Item                            currentSelectedComponent;
        private Item                            equipedComponent;
        /// <summary>
        /// Compared by reference in the click handlers, so a click confirms only on the cell last
        /// reported as highlighted.
        /// </summary>
        private UINavigationElementInventoryItem currentSelectedCell;

        private void Start() {
            SelectComponent.OnUserAction += OnSelect;
            ClearComponent.OnUserAction += OnClear;
            BackComponent.OnUserAction += OnBack;
        }

        private void Destroy() {
            SelectComponent.OnUserAction -= OnSelect;
            ClearComponent.OnUserAction -= OnClear;
            BackComponent.OnUserAction -= OnBack;
        }

        /// <summary>
        /// Switches the screen to the given slot type. Exactly one panel and its navigation
        /// controller are turned on, and its table is rebuilt. If the previous slot type used the
        /// same panel, the earlier highlight index is restored. For example, moving from
        /// Enhancement_1 to Enhancement_3 keeps the enhancements table at its old index, while
        /// moving from Ore_1 to Rune_2 jumps to element 0 when FirstElementIsSelected is set.
        /// </summary>
        public void UpdateForComponentsChoice(PlayerController playerController, ComponentType componentType,
            WeaponDefinition currentBlueprint)
        {
			SelectComponent.gameObject.SetActive(true);
			BackComponent.gameObject.SetActive(true);
			ClearComponent.gameObject.SetActive(true);

			// Turns the prompts back on in case an earlier ShouldDisablePrompts(true) left them
			// disabled.
			ShouldDisablePrompts(false);

			this.currentBlueprint = currentBlueprint;

            var previousComponentType = this.componentType;
            this.componentType = componentType;
            // Dropping the old item means a component picked for a different slot cannot be
            // confirmed here until a cell reports a new highlight.
            currentSelectedComponent = null;

            bool isSelectedComponentInPanel = false;
            // This may return null. The enhancement and rune branches check for that, while the
            // ore branch reads OreCell_1 directly.
            var craftingComponentCell = CraftingManager.GetComponentCellFromType(componentType);

            switch (componentType) {
                case ComponentType.ComponentTypeOre_1:
                    // Clear is only usable when the slot already holds a component.
                    ClearComponent.EnablePrompt(CraftingManager.OreCell_1.RepresentedComponent != null);
                    OrePanel.SetActive(true);
                    EnhancementsPanel.SetActive(false);
                    RunesPanel.SetActive(false);

                    OreNavigationController.enabled = true;
                    EnhancementsNavigationController.enabled = false;
                    RunesNavigationController.enabled = false;
                    // Only an earlier visit to Ore_1 counts as the same panel, so any other
                    // previous type starts the ore table from its first element.
                    isSelectedComponentInPanel = (previousComponentType == ComponentType.ComponentTypeOre_1);

                    // Read before ResetMenu so the index restored is the one from the earlier
                    // visit. A value of -1 restores nothing.
                    int previousSelectedComponentIndex = OreNavigationController.CurrentSelectedItemIndex();
                    OreTableManager.ResetMenu(playerController, this);
                    if (!isSelectedComponentInPanel && OreNavigationController.FirstElementIsSelected) {
                        OreNavigationController.SelectElementAtIndex(0);
                    } else if (isSelectedComponentInPanel && previousSelectedComponentIndex > -1) {
                        OreNavigationController.SelectElementAtIndex(previousSelectedComponentIndex);
                    }
                    break;
                case ComponentType.ComponentTypeEnhancement_1:
                case ComponentType.ComponentTypeEnhancement_2:
                case ComponentType.ComponentTypeEnhancement_3:
                    if (craftingComponentCell != null) {
                        ClearComponent.EnablePrompt(craftingComponentCell.RepresentedComponent != null);
                    }
                    OrePanel.SetActive(false);
                    EnhancementsPanel.SetActive(true);
                    RunesPanel.SetActive(false);

                    OreNavigationController.enabled = false;
                    EnhancementsNavigationController.enabled = true;
                    RunesNavigationController.enabled = false;
                    // Any of the three enhancement slots counts as the same panel, so moving
                    // between them keeps the player's place in the table.
                    isSelectedComponentInPanel = (previousComponentType == ComponentType.ComponentTypeEnhancement_1)
                        || (previousComponentType == ComponentType.ComponentTypeEnhancement_2)
                        || (previousComponentType == ComponentType.ComponentTypeEnhancement_3);
                    
                    int previousSelectedEnhancementIndex = EnhancementsNavigationController.CurrentSelectedItemIndex();
                    EnhancementsTableManager.ResetMenu(playerController, this);
                    
                    if (!isSelectedComponentInPanel && EnhancementsNavigationController.FirstElementIsSelected) {
                        EnhancementsNavigationController.SelectElementAtIndex(0);
                    } else if (isSelectedComponentInPanel && previousSelectedEnhancementIndex > -1) {
                        EnhancementsNavigationController.SelectElementAtIndex(previousSelectedEnhancementIndex);
                    }
                    break;
                case ComponentType.ComponentTypeRune_1:
                case ComponentType.ComponentTypeRune_2:
                case ComponentType.ComponentTypeRune_3:
                    if (craftingComponentCell != null) {
                        ClearComponent.EnablePrompt(craftingComponentCell.RepresentedComponent != null);
                    }
                    OrePanel.SetActive(false);
                    EnhancementsPanel.SetActive(false);
                    RunesPanel.SetActive(true);

                    OreNavigationController.enabled = false;
                    EnhancementsNavigationController.enabled = false;
                    RunesNavigationController.enabled = true;
                    isSelectedComponentInPanel = (previousComponentType == ComponentType.ComponentTypeRune_1)
                        || (previousComponentType == ComponentType.ComponentTypeRune_2)
                        || (previousComponentType == ComponentType.ComponentTypeRune_3);

                    int previousSelectedRuneIndex = RunesNavigationController.CurrentSelectedItemIndex();
                    RunesTableManager.ResetMenu(playerController, this);
                    if (!isSelectedComponentInPanel && RunesNavigationController.FirstElementIsSelected) {
                        RunesNavigationController.SelectElementAtIndex(0);
                    } else if (isSelectedComponentInPanel && previousSelectedRuneIndex > -1) {
                        RunesNavigationController.SelectElementAtIndex(previousSelectedRuneIndex);
                    }
                    break;
            }
        }

        #region InventoryDelegate

        /// <summary>
        /// Hammers, tools, magic items and talismans are not offered on this screen, so their
        /// highlight callbacks do nothing.
        /// </summary>
        public override void HammerCellSelected(UINavigationElementInventoryItem cell) {}

        /// <summary>
        /// Looks up the full item by the cell's ID. The cell is stored with it so later clicks can
        /// be matched against it.
        /// </summary>
        public override void OreCellSelected(UINavigationElementInventoryItem cell) {
            var item = Globals.Content.Items.GetById(cell.ItemID);
            currentSelectedComponent = item;
            currentSelectedCell = cell;
            UpdateCurrentSelectedItemDescription(item, "Inventory.ItemType.Ore");
        }

        public override void EnhancementCellSelected(UINavigationElementInventoryItem cell) {
            var item = Globals.Content.Items.GetById(cell.ItemID);
            currentSelectedComponent = item;
            currentSelectedCell = cell;
            UpdateCurrentSelectedItemDescription(item, "Inventory.ItemType.Enhancement");
        }

        public override void ToolCellSelected(UINavigationElementInventoryItem cell) { }

        public override void MagicItemCellSelected(UINavigationElementInventoryItem cell) {}

        public override void TalismanCellSelected(UINavigationElementInventoryItem cell) {}

        public override void RuneCellSelected(UINavigationElementInventoryItem cell) {
            var item = Globals.Content.Items.GetById(cell.ItemID);
            currentSelectedComponent = item;
            currentSelectedCell = cell;
            UpdateCurrentSelectedItemDescription(item, "Inventory.ItemType.Rune");
        }

        /// <summary>
        /// A placeholder cell clears both the item and the cell and blanks the description panel.
        /// </summary>
        public override void PlaceholderCellSelected() {
            currentSelectedComponent = null;
            UpdateCurrentSelectedItemDescription(null, string.Empty);
            currentSelectedCell = null;
        }

        /// <summary>
        /// The click handlers for every item kind share one rule: a click confirms only if it lands
        /// on the cell that is currently highlighted.
        /// </summary>
        public override void OreCellClicked(UINavigationElementInventoryItem cell, string oreID) {
            if (currentSelectedCell == cell) {
                OnSelect(null);
            }
        }

		public override void EnhancementCellClicked(UINavigationElementInventoryItem cell, string enhancementID) {
            if (currentSelectedCell == cell) {
                OnSelect(null);
            }
        }

        public override void HammerCellClicked(UINavigationElementInventoryItem cell, Weapon hammer) {
			if (currentSelectedCell == cell) {
				OnSelect(null);
			}
        }

        public override void ToolCellClicked(UINavigationElementInventoryItem cell, Weapon tool) {
            if (currentSelectedCell == cell) {
                OnSelect(null);
            }
        }

        public override void MagicItemCellClicked(UINavigationElementInventoryItem cell, string magicItemID) {
			if (currentSelectedCell == cell) {
				OnSelect(null);
			}
        }

        public override void TalismanCellClicked(UINavigationElementInventoryItem cell, string talismanID) {
			if (currentSelectedCell == cell) {
				OnSelect(null);
			}
        }

        public override void RuneCellClicked(UINavigationElementInventoryItem cell, string runeID) {
            if (currentSelectedCell == cell) {
                OnSelect(null);
            }
        }

        /// <summary>
        /// Null or empty IDs return false, so an empty ID never matches a slot. Only OreCell_1 is
        /// compared.
        /// </summary>
        public override bool OreIsEquipedInCrafting(string oreID) {
			if (oreID == null || oreID == string.Empty) {
				return false;
			}

			if (CraftingManager.OreCell_1.RepresentedItemID == oreID) {
				return true;
			}

			return false;
        }

        public override bool EnhancementIsEquipedInCrafting(string enhancementID)
        {
            if (enhancementID == null || enhancementID == string.Empty) {
                return false;
            }

            // True when the enhancement is already placed in any of the three enhancement slots.
            if (CraftingManager.EnhancementCell_1.RepresentedItemID == enhancementID
                || CraftingManager.EnhancementCell_2.RepresentedItemID == enhancementID
                || CraftingManager.EnhancementCell_3.RepresentedItemID == enhancementID) {
                return true;
            }

            return false;
        }

        public override bool RuneIsEquipedInCrafting(string runeID)
        {
            if (runeID == null || runeID == string.Empty) {
                return false;
            }

            // True when the rune is already placed in any of the three rune slots.
            if (CraftingManager.RuneCell_1.RepresentedItemID == runeID
                || CraftingManager.RuneCell_2.RepresentedItemID == runeID
                || CraftingManager.RuneCell_3.RepresentedItemID == runeID) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when there is no blueprint or the ID is unknown. An enhancement without a
        /// restriction fits any blueprint. A restricted one fits only when the current blueprint
        /// equals one entry in SupportedWeapons.
        /// </summary>
        public override bool EnhancementIsAvailableForWeapon(string enhancementID)
        {
            var enhancement = Globals.Content.Enhancements.GetById(enhancementID);

            if (currentBlueprint == null || enhancement == null) {
                return false;
            }
            
            if (currentBlueprint != null) {
                if (!enhancement.HasRestriction) {
                    return true;
                }

                foreach (var blueprint in enhancement.SupportedWeapons) {
                    if (currentBlueprint.Equals(blueprint)) {
                        return true;
                    }
                }
            }

            return false;
        }

        public override void MouseEntered(UINavigationElementInventoryItem cell) {}

        public override void MouseExit(UINavigationElementInventoryItem cell) {}

        /// <summary>
        /// Every item is accepted and every weapon is refused, so the tables list items only.
        /// </summary>
        public override bool ShouldAddItem(Item itemToBeAdded) {
            return true;
        }

        public override bool ShouldAddWeapon(Weapon itemToBeAdded) {
            return false;
        }

        #endregion

        #region Private

        /// <summary>
        /// Fills the "currently selected" panel and always makes its container visible. A null item
        /// hides the thumbnail and empties name, type and description. Otherwise the type label is
        /// the localized string for typeKey. The description is not written directly; it is set
        /// through the I2 Localize term on its text object, if that component exists.
        /// </summary>
        private void UpdateCurrentSelectedItemDescription(Item item, string typeKey)
        {
            CurrentSelectedContainer.SetActive(true);
            if (item == null) {
                CurrentlySelectedItemThumbnail.gameObject.SetActive(false);

                SelectedItemName.text = string.Empty;
                SelectedItemType.text = string.Empty;
                SelectedItemDescription.text = string.Empty;
            } else {
                CurrentlySelectedItemThumbnail.gameObject.SetActive(true);
                CurrentlySelectedItemThumbnail.sprite = item.UISprite;
                SelectedItemName.text = item.DisplayName;
                SelectedItemType.text = LocalizedStrings.GetString(typeKey, false, 0);
                var localize = SelectedItemDescription.GetComponent<I2.Loc.Localize>();
                if (localize) {
                    localize.SetTerm(item.DisplayHintKey);
                }
            }
        }

        /// <summary>
        /// Entry point for a UI button; it passes null as the sender, which OnSelect ignores.
        /// </summary>
        public void SelectClicked() {
            OnSelect(null);
        }

        /// <summary>
        /// Confirms the highlighted item for the current slot. Nothing happens when no item is
        /// highlighted, when the item already fills a slot of its kind, or when an enhancement does
        /// not fit the blueprint. After CraftingManager accepts it, the table markers are
        /// refreshed. With a controller, all navigation is then switched off and the prompts
        /// hidden, so further input no longer acts on this screen.
        /// </summary>
        protected virtual void OnSelect(ControllerAwarePrompt sender) {
            if (currentSelectedComponent == null) {
                return;
            }

            switch (componentType)
            {
                case ComponentType.ComponentTypeOre_1:
                case ComponentType.ComponentTypeOre_2:
                    if (OreIsEquipedInCrafting(currentSelectedComponent.Id)) {
                        return;
                    }
                    break;
                case ComponentType.ComponentTypeEnhancement_1:
                case ComponentType.ComponentTypeEnhancement_2:
                case ComponentType.ComponentTypeEnhancement_3:
                    // An enhancement has two conditions: it must not already be placed, and it
                    // must be allowed for the current blueprint.
                    if (EnhancementIsEquipedInCrafting(currentSelectedComponent.Id) 
                        || !EnhancementIsAvailableForWeapon(currentSelectedComponent.Id)) {
                        return;
                    }
                    break;
                case ComponentType.ComponentTypeRune_1:
                case ComponentType.ComponentTypeRune_2:
                case ComponentType.ComponentTypeRune_3:
                    if (RuneIsEquipedInCrafting(currentSelectedComponent.Id)) {
                        return;
                    }
                    break;
            }


            // The equipped-marker refresh comes after ComponentSelected so the markers reflect the
            // slot just filled.
            CraftingManager.ComponentSelected(currentSelectedComponent);
            UpdateEquipedState();

            if (CraftingManager.IsUsingController()) {
                OreNavigationController.enabled = false;
                OreNavigationController.DeselectAllHighlightedButtons();
                
                EnhancementsNavigationController.enabled = false;
                EnhancementsNavigationController.DeselectAllHighlightedButtons();
                
                RunesNavigationController.enabled = false;
                RunesNavigationController.DeselectAllHighlightedButtons();

                SelectComponent.gameObject.SetActive(false);
                ClearComponent.gameObject.SetActive(false);
                BackComponent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Entry point for a UI button, routed the same way as the Clear prompt.
        /// </summary>
        public void ClearClicked() {
            OnClear(null);
        }

        /// <summary>
        /// Leaves the screen. It drops the selection, disables and deselects all three navigation
        /// controllers, hides the prompts, then returns CraftingManager to slot-type selection and
        /// reports the dismissal.
        /// </summary>
        private void OnBack(ControllerAwarePrompt sender) {
            currentSelectedComponent = null;
            OreNavigationController.enabled = false;
            OreNavigationController.DeselectAllHighlightedButtons();

            EnhancementsNavigationController.enabled = false;
            EnhancementsNavigationController.DeselectAllHighlightedButtons();
            
            RunesNavigationController.enabled = false;
            RunesNavigationController.DeselectAllHighlightedButtons();

            SelectComponent.gameObject.SetActive(false);
            ClearComponent.gameObject.SetActive(false);
            BackComponent.gameObject.SetActive(false);

            CraftingManager.FocusOnComponentTypeSelection(true);
            CraftingManager.ComponentsSelectionDismissed();
        }

        /// <summary>
        /// Empties the slot of the current type and refreshes the markers. Clear is then disabled
        /// because the slot has nothing left to clear.
        /// </summary>
        protected virtual void OnClear(ControllerAwarePrompt sender) {
            CraftingManager.ComponentClear(componentType);
            UpdateEquipedState();
            ClearComponent.EnablePrompt(false);
        }

        /// <summary>
        /// Refreshes only the table that matches the current slot type; the other two tables are
        /// left untouched.
        /// </summary>
        private void UpdateEquipedState() {
            switch (componentType) {
                case ComponentType.ComponentTypeOre_1:
                case ComponentType.ComponentTypeOre_2:
                    OreTableManager.UpdateEquipStateForOres();
                    break;
                case ComponentType.ComponentTypeEnhancement_1:
                case ComponentType.ComponentTypeEnhancement_2:
                case ComponentType.ComponentTypeEnhancement_3:
                    EnhancementsTableManager.UpdateEquipStateForEnhancements();
                    break;
                case ComponentType.ComponentTypeRune_1:
                case ComponentType.ComponentTypeRune_2:
                case ComponentType.ComponentTypeRune_3:
                    RunesTableManager.UpdateEquipStateForRunes();
                    break;
            }
        }

        /// <summary>
        /// Sets all three controllers together, whichever panel is on screen.
        /// </summary>
        public void ShouldDisableNavigationControllers(bool shouldDisable)
        {
            OreNavigationController.enabled = !shouldDisable;
            EnhancementsNavigationController.enabled = !shouldDisable;
            RunesNavigationController.enabled = !shouldDisable;
        }

        /// <summary>
        /// Unlike OnBack, this changes the prompt components' enabled flag and leaves their
        /// GameObjects active.
        /// </summary>
        public void ShouldDisablePrompts(bool shouldDisable)
        {
            SelectComponent.enabled = !shouldDisable;
            ClearComponent.enabled = !shouldDisable;
            BackComponent.enabled = !shouldDisable;
        }

        #endregion
    }
}
