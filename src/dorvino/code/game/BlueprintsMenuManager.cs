/*
 * Shows a grid of weapon blueprints for the crafting screen, with a detail panel for the focused
 * one and prompts to select, clear or go back. ResetMenu rebuilds the grid from the content
 * library, pads it with placeholder cells, focuses the first cell and stores the crafting manager;
 * UpdatePlayerController is expected to run first, since ResetMenu asserts the controller is set.
 * Focusing a cell sets CurrentBlueprint and refreshes the panel. The prompts then send that
 * blueprint to the crafting manager or clear it from there. Back hides the prompts and returns
 * focus to component-type selection.
 */
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class BlueprintsMenuManager : TableViewManager
    {
        [Header("Navigation Controllers")]
        public UIInventoryNavigationController BlueprintNavigationController;

        [Header("Table Cells")]
        public GameObject BlueprintTableCell;

        [Header("Blueprint description")]
        public TextMeshProUGUI BlueprintName;
        public TextMeshProUGUI BlueprintType;
        public TextMeshProUGUI BlueprintDescription;

        public Image BlueprintThumbnail;

        public TextMeshProUGUI WeaponBackstoryText;

        [Header("Weapon Properties")]
        public RectTransform WeaponPropertiesContainer;

        [Header("Prompts")]
        public ControllerAwarePrompt SelectComponent;
        public ControllerAwarePrompt ClearComponent;
        public ControllerAwarePrompt BackComponent;

        /// <summary>
        /// Blueprint of the focused cell. It is null when a placeholder is focused or after Back,
        /// and then OnSelect does nothing.
        /// </summary>
        private WeaponDefinition CurrentBlueprint;
        private PlayerController playerController;
        private CraftingManager craftingManager;
        /// <summary>
        /// Kept so that focusing a new cell can call Deselected on the previous one.
        /// </summary>
        private UINavigationElementInventoryItem lastSelectedCell;

        private void Start()
        {
            SelectComponent.OnUserAction += OnSelect;
            ClearComponent.OnUserAction += OnClear;
            BackComponent.OnUserAction += OnBack;
        }

        private void Destroy()
        {
            SelectComponent.OnUserAction -= OnSelect;
            ClearComponent.OnUserAction -= OnClear;
            BackComponent.OnUserAction -= OnBack;
        }

        private void Update()
        {
            UpdateTableView();

            ScrollWheelUpdate();
        }

        public void ResetMenu(CraftingManager CraftingManager)
        {
            DorvinoDebug.Assert(playerController != null, "Player controller not found");

            // Clear current navigation
            BlueprintNavigationController.enabled = true;
            BlueprintNavigationController.ResetNavigationController();

            PopulateBlueprintsTable();

            AddPlaceholderCells();

            SelectComponent.gameObject.SetActive(true);
            BackComponent.gameObject.SetActive(true);
            ClearComponent.gameObject.SetActive(true);

            // Clear is offered only when the crafting manager's blueprint slot is already filled.
            ClearComponent.EnablePrompt(CraftingManager.BlueprintCell.isFilled);

            // Focus the first blueprint
            BlueprintNavigationController.SelectElementAtIndex(0);

            this.craftingManager = CraftingManager;
        }

        public void UpdatePlayerController(PlayerController playerController)
        {
            this.playerController = playerController;
        }

        public WeaponDefinition GetCurrentSelectedBlueprintName()
        {
            return CurrentBlueprint;
        }

        private void PopulateBlueprintsTable()
        {
            // Delete all old items
            foreach (Transform child in TableRectTransform)
                Object.Destroy(child.gameObject);

            foreach (var item in Globals.Instance.ContentLibrary.Weapons.Items)
            {
                // With no running game every blueprint counts as displayable; otherwise the world
                // must hold the item's unlock flag.
                var isDisplayableItem = true;
                if (DorvinoGame.CurrentGame != null)
                    isDisplayableItem = DorvinoGame.CurrentGame.WorldFlags.HasFlag(item.GetUnlockFlag());

                // Show every blueprint in demo mode
                if (DorvinoGame.MetaData != null && DorvinoGame.MetaData.Settings.IsDemoMode)
                    isDisplayableItem = true;

                // Only secondary weapons are filtered out when locked; every other weapon type
                // gets a cell whether unlocked or not.
                if (item.WeaponType == WeaponType.Secondary)
                    if (!isDisplayableItem)
                        continue;

                var cell = Object.Instantiate(BlueprintTableCell);
                var cellComponent = cell.GetComponent<UINavigationElementInventoryItem>();
                string textureID = item.GetBlueprintSpriteId();
                var library = Globals.Instance.ContentLibrary;
                var itemSprite = library.WeaponSprites.GetById(textureID);
                cellComponent.Foreground.enabled = true;
                cellComponent.Foreground.sprite = itemSprite;
                cellComponent.WeaponDefinition = item;
                cellComponent.ItemCountText.text = string.Empty;
                // Each real cell reports selection, deselection and clicks back to this manager.
                cellComponent.OnCellSelected += CellSelected;
                cellComponent.OnCellDeselected += CellDeselected;
                cellComponent.OnCellClicked += CellClicked;
                cell.transform.SetParent(TableRectTransform, false);
                // Adding the cell to UIElements makes it reachable by navigation and counts it in
                // AddPlaceholderCells.
                BlueprintNavigationController.UIElements.Add(cellComponent);
            }
        }

        public void SelectClicked()
        {
            OnSelect(null);
        }

        protected virtual void OnSelect(ControllerAwarePrompt sender)
        {
            // Does nothing when no blueprint is focused or when the focused blueprint is already
            // in the crafting blueprint slot.
            if (CurrentBlueprint != null)
            {
                if (BlueprintIsEquipedInCrafting(CurrentBlueprint.GetNameId()))
                    return;

                craftingManager.BlueprintSelected(CurrentBlueprint);

                // With a controller, focus leaves this grid: navigation is disabled and all three
                // prompts are hidden, and ResetMenu turns them back on.
                if (craftingManager.IsUsingController())
                {
                    BlueprintNavigationController.enabled = false;
                    BlueprintNavigationController.DeselectAllHighlightedButtons();
                    SelectComponent.gameObject.SetActive(false);
                    BackComponent.gameObject.SetActive(false);
                    ClearComponent.gameObject.SetActive(false);
                }

                // After a blueprint is sent the slot is filled, so Clear becomes available.
                ClearComponent.EnablePrompt(true);
            }
        }

        protected virtual void OnClear(ControllerAwarePrompt sender)
        {
            // Empties the crafting blueprint slot and disables Clear, since nothing is left to
            // clear.
            craftingManager.BlueprintClear();
            ClearComponent.EnablePrompt(false);
        }

        public void ClearClicked()
        {
            OnClear(null);
        }

        private void OnBack(ControllerAwarePrompt sender)
        {
            // Dropping CurrentBlueprint makes a later Select a no-op until a cell is focused
            // again.
            CurrentBlueprint = null;
            BlueprintNavigationController.enabled = false;
            BlueprintNavigationController.DeselectAllHighlightedButtons();
            SelectComponent.gameObject.SetActive(false);
            ClearComponent.gameObject.SetActive(false);
            BackComponent.gameObject.SetActive(false);

            craftingManager.FocusOnComponentTypeSelection(true);

            craftingManager.ComponentsSelectionDismissed();
        }

        protected virtual void OnClose(ControllerAwarePrompt sender)
        {
            // Cancels the whole crafting flow through the global event system rather than through
            // the crafting manager.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CraftingCancelled, null);
        }

        private void UpdateCurrentCell(UINavigationElementInventoryItem cell)
        {
            // Unity's overloaded bool check also treats a destroyed cell as absent, so only a live
            // previous cell gets Deselected.
            if (lastSelectedCell && lastSelectedCell != cell) lastSelectedCell.Deselected();

            lastSelectedCell = cell;
            BlueprintNavigationController.UpdateNavigationIndexWithCell(cell);
        }

        private void CellClicked(UINavigationElementInventoryItem cell, string ItemID)
        {
            // The click acts only on the cell that is already the selected one, sending
            // CurrentBlueprint straight to the crafting manager.
            if (lastSelectedCell == cell)
            {
                craftingManager.BlueprintSelected(CurrentBlueprint);
            }
        }

        private void CellSelected(UINavigationElementInventoryItem cell, string ItemID)
        {
            CurrentBlueprint = cell.WeaponDefinition;

            // Stores the focused cell's rect in the inherited currentCellRectTransform before
            // MouseEnter runs.
            currentCellRectTransform = cell.GetComponent<RectTransform>();
 
            UpdateBlueprintDescription();

            MouseEnter();

            UpdateCurrentCell(cell);
        }

        private void CellDeselected(UINavigationElementInventoryItem cell, string ItemID)
        {
            MouseExit();
        }

        private void PlaceholderCellSelected(UINavigationElementInventoryItem cell, string id)
        {
            UpdateCurrentCell(cell);
            // Placeholders carry no blueprint, so the panel is emptied and Select becomes a no-op.
            ClearBlueprintDescription();
            CurrentBlueprint = null;
        }

        private void ClearBlueprintDescription()
        {
            foreach (Transform child in WeaponPropertiesContainer)
                Object.Destroy(child.gameObject);

            BlueprintThumbnail.enabled = false;
            BlueprintName.text = string.Empty;
            BlueprintType.text = string.Empty;
            BlueprintDescription.text = string.Empty;
            WeaponBackstoryText.text = string.Empty;
        }

        private void UpdateBlueprintDescription()
        {
            AddBlueprintDescription();

            AddWeaponProperties();
        }

        private void AddBlueprintDescription()
        {
            string textureID = CurrentBlueprint.GetBlueprintSpriteId();
            var library = Globals.Instance.ContentLibrary;
            var itemSprite = library.WeaponSprites.GetById(textureID);
            BlueprintThumbnail.enabled = true;
            BlueprintThumbnail.sprite = itemSprite;
            BlueprintName.text = CurrentBlueprint.GetDisplayName();
            // Primary weapons use the hammer item-type term; every other weapon type uses the tool
            // term.
            var blueprintTypeLocalization =  CurrentBlueprint.WeaponType == WeaponType.Primary
                    ? "Inventory.ItemType.Hammer"
                    : "Inventory.ItemType.Tool";

            BlueprintType.text = LocalizedStrings.GetString(blueprintTypeLocalization);
            var localizeComponent = BlueprintDescription.GetComponent<Localize>();
            // Description and backstory text change only if the label carries a Localize
            // component; otherwise the label keeps its previous text.
            if (localizeComponent)
                localizeComponent.SetTerm(CurrentBlueprint.GetDescriptionKey());

            localizeComponent = WeaponBackstoryText.GetComponent<Localize>();
            if (localizeComponent) localizeComponent.SetTerm(CurrentBlueprint.GetFlavourTextKey());
        }

        private void AddWeaponProperties()
        {
            // Old property rows are removed first, so switching blueprints does not stack rows
            // from earlier selections.
            foreach (Transform child in WeaponPropertiesContainer)
                Object.Destroy(child.gameObject);

            foreach (var propertyComponent in CurrentBlueprint.WeaponDefinitionProperties)
            {
                var weaponMaterialPropertyInstance = Object.Instantiate(propertyComponent);
                weaponMaterialPropertyInstance.transform.SetParent(WeaponPropertiesContainer, false);

                var weaponDefinitionPropery =
                    weaponMaterialPropertyInstance.GetComponent<WeaponDefinitionProperty>();
                // Prompts inside property rows get the player controller and are put into a
                // blocked but visible state for this menu.
                if (weaponDefinitionPropery && weaponDefinitionPropery.ActionPrompt)
                {
                    weaponDefinitionPropery.ActionPrompt.SetPlayerController(playerController, 0f);
                    weaponDefinitionPropery.ActionPrompt.BlockedButStillVisible();
                }
            }
        }

        private void AddPlaceholderCells()
        {
            // The target is one full screen of cells. For example, 4 per line and 3 lines give 12,
            // so 7 blueprints get 5 placeholders. With 14 blueprints, which is more than one
            // screen, 14 % 4 = 2, so 4 - 2 = 2 placeholders finish the last row at 16.
            var numberOfElementsToFill =
                BlueprintNavigationController.NumberOfItemsPerLine * BlueprintNavigationController.NumberOfLinesPerScreen;
            if (BlueprintNavigationController.UIElements.Count < numberOfElementsToFill)
            {
                var missingElements = numberOfElementsToFill - BlueprintNavigationController.UIElements.Count;
                for (var i = 0; i < missingElements; ++i) AddPlaceholderCell();
            }
            else if (BlueprintNavigationController.UIElements.Count %
                     BlueprintNavigationController.NumberOfItemsPerLine !=
                     0)
            {
                var missingElements = BlueprintNavigationController.NumberOfItemsPerLine -
                                      BlueprintNavigationController.UIElements.Count %
                                      BlueprintNavigationController.NumberOfItemsPerLine;
                for (var i = 0; i < missingElements; ++i) AddPlaceholderCell();
            }
        }

        private void AddPlaceholderCell()
        {
            var placeholderCell = AddCell();
            placeholderCell.OnCellSelected += PlaceholderCellSelected;
            placeholderCell.ItemCountText.text = string.Empty;
            // Placeholders get no WeaponDefinition, and only PlaceholderCellSelected is subscribed
            // to them.
            placeholderCell.RepresentedItemType = ItemType.ItemTypePlaceholder;
        }

        /// <summary>
        /// With no arguments the cell is blank: the foreground stays hidden and ItemID keeps its
        /// prefab value.
        /// </summary>
        private UINavigationElementInventoryItem AddCell(Sprite thumbnail = null, string itemID = null)
        {
            var cell = Object.Instantiate(BlueprintTableCell);
            var cellComponent = cell.GetComponent<UINavigationElementInventoryItem>();
            cellComponent.Foreground.enabled = false;
            if (thumbnail != null)
            {
                cellComponent.Foreground.enabled = true;
                cellComponent.Foreground.sprite = thumbnail;
            }

            if (itemID != null) cellComponent.ItemID = itemID;
            cell.transform.SetParent(TableRectTransform, false);

            BlueprintNavigationController.UIElements.Add(cellComponent);
            return cellComponent;
        }

        private bool BlueprintIsEquipedInCrafting(string blueprintID)
        {
            // A null or empty ID is never treated as equipped.
            if (blueprintID == null || blueprintID == string.Empty)
                return false;

            if (craftingManager.BlueprintCell.RepresentedItemID == blueprintID)
                return true;

            return false;
        }
    }
}
