/*
 * Builds and drives a grid of inventory cells for one inventory screen, choosing which item kinds
 * to show from InventoryType and letting DelegateManager filter items and handle every selection,
 * click and hover. ResetMenu stores the player and delegate and populates the table. After that,
 * each InventoryChanged event clears the navigation list and the cell list and rebuilds every cell
 * from the current inventory, padding with placeholder cells so the screen and the last row are
 * full. Selection handlers record CurrentSelectionID, deselect the previous cell and re-enable
 * auto-scroll. Each frame, BringCellInView nudges the scroll rect until the navigation
 * controller's current cell is visible.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.items;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

public class InventoryTableViewManager : TableViewManager
{
    /// <summary>
    /// When true, OnInventoryChanged calls Selected on the navigation controller's current element
    /// after each rebuild, which runs that cell's selection handler again.
    /// </summary>
    public bool ReselectCellOnInventoryChanged = true;
    /// <summary>
    /// Copied into each cell as AddCell creates it, so a change here affects only cells built
    /// afterwards.
    /// </summary>
    public bool ClickAutoSelects = true;
    /// <summary>
    /// Change in verticalNormalizedPosition per second of UI time while BringCellInView scrolls
    /// toward the current cell; at 3.0 and a 1/60 s frame each step moves 0.05 of the scroll range.
    /// </summary>
    public float AutoScrollSpeed = 3.0f;
    public float ScrollSpeed = 1.0f;

    /// <summary>
    /// Selects which Add*Cells methods PopulateInventoryTable runs; a mode not handled in its
    /// switch yields only placeholder cells.
    /// </summary>
    public InventoryMode InventoryType = InventoryMode.InventoryModeTools;

    /// <summary>
    /// Item ID of the selected cell, set by each selection handler; emptied when a placeholder is
    /// selected or any item cell is deselected.
    /// </summary>
    [HideInInspector]
    public string CurrentSelectionID = string.Empty;

    [Header("Navigation Controllers")]
    public UIInventoryNavigationController ItemsNavigationController;

    [Header("Table Cells")]
    public GameObject InventoryCell;

    /// <summary>
    /// Optional; when null, AddCell instantiates the InventoryCell prefab instead of taking a cell
    /// from the pool.
    /// </summary>
    public InventoryCellPool cellPool;

    /// <summary>
    /// Decides through ShouldAddItem and ShouldAddWeapon which items get a cell, and receives every
    /// forwarded selection, click and hover, so it must be set through ResetMenu before the table
    /// is populated.
    /// </summary>
    [HideInInspector]
    public InventoryDelegate DelegateManager;

    /// <summary>
    /// Handler name under which this manager consumes persistent InventoryChanged events in Update.
    /// </summary>
    private const string UniqueName = "inventory_table_manager";
    private PlayerController playerController;
    /// <summary>
    /// Set by ResetMenu and consumed once by the next LateUpdate, which scrolls the table and
    /// slider back to the top.
    /// </summary>
    private bool resetTablePosition;
    /// <summary>
    /// Cell selected most recently, kept so UpdateCell can deselect it when a different cell is
    /// selected.
    /// </summary>
    private UINavigationElement lastSelectedCell;
    /// <summary>
    /// Every cell AddCell created since the last clear, placeholders included, in creation order;
    /// UpdateCellsWithEquipState walks this list.
    /// </summary>
    private List<UINavigationElementInventoryItem> allCells;

    /// <summary>
    /// Runs every frame from Update; BringCellInView does nothing while SliderIsMoved is set.
    /// </summary>
    protected override void UpdateTableView()
    {
        HideSliderIfNotEnoughContent();
        BringCellInView();
        ContainScroolViewInTableView();
        UpdateSliderPositionDependingOnContentSize();
    }

    /// <summary>
    /// Order matters here: allCells must exist before PopulateInventoryTable because AddCell
    /// appends to it, and the navigation controller is reset before the new cells are added to its
    /// UIElements.
    /// </summary>
    public void ResetMenu(PlayerController playerController, InventoryDelegate delegateController)
    {
        this.playerController = playerController;
        this.DelegateManager = delegateController;

        if (allCells != null) allCells.Clear();
        else allCells = new List<UINavigationElementInventoryItem>();

        InitializeTable();
        ItemsNavigationController.ResetNavigationController();
        PopulateInventoryTable();
        // Selecting runs the cell's OnCellSelected handler, so CurrentSelectionID and the delegate
        // are updated here; when a screen holds at least one slot, the placeholders make sure
        // there is an element to select.
        ItemsNavigationController.GetCurrentElement().Selected();
        // Set after the selection because UpdateCell clears SliderIsMoved; setting it again keeps
        // BringCellInView from auto-scrolling while LateUpdate puts the view back at the top.
        SliderIsMoved = true;
        resetTablePosition = true;
    }

    /// <summary>
    /// Refreshes the equipped marker from the live inventory: hammers and tools by comparing the
    /// cell's Weapon.Data with the equipped weapon's Data, magic items by ID against
    /// EquippedMagicItem, talismans through TalismanIsEquiped. Ores, enhancements, runes and
    /// placeholders match no case and keep their marker; each continue just moves on to the next
    /// cell.
    /// </summary>
    public void UpdateCellsWithEquipState()
    {
        foreach(UINavigationElementInventoryItem cell in allCells)
        {
            switch (cell.RepresentedItemType)
            {
                case ItemType.ItemTypeHammer:
                    // With no hammer equipped, no hammer cell can be marked, and
                    // EquippedHammer.Data is never read.
                    if (DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer != null)
                    {
                        cell.UpdateEquipedState(cell.Weapon.Data.Equals(DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.Data));
                    }
                    else
                    {
                        cell.UpdateEquipedState(false);
                    }
                    continue;
                case ItemType.ItemTypeTool:
                    if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTool != null)
                    {
                        cell.UpdateEquipedState(cell.Weapon.Data.Equals(DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.Data));
                    }
                    else
                    {
                        cell.UpdateEquipedState(false);
                    }
                    continue;
                case ItemType.ItemTypeMagicItem:
                    cell.UpdateEquipedState(cell.ItemID == DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem);
                    continue;
                case ItemType.ItemTypeTalisman:
                    cell.UpdateEquipedState(DorvinoGame.CurrentGame.Player.Inventory.TalismanIsEquiped(cell.ItemID));
                    continue;
            }
        }
    }

    void Update()
    {
        UpdateTableView();

        // Event InventoryChanged is the inventory-changed signal handled under this manager's UniqueName; each
        // change rebuilds the whole table.
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.InventoryChanged, UniqueName, OnInventoryChanged);
    }

    void LateUpdate()
    {
        // Normalized position 1 is the top of a Unity ScrollRect; the slider is set to the same
        // value so both start at the first row.
        if (resetTablePosition)
        {
            resetTablePosition = false;
            TableScrollRect.verticalNormalizedPosition = 1.0f;
            TableSlider.value = 1.0f;
        }

        ScrollWheelUpdate();
    }

    /// <summary>
    /// Only adds cells; callers such as ResetMenu and OnInventoryChanged clear allCells and the
    /// navigation elements first. Cells are appended in the order the Add*Cells calls run, which
    /// sets their order among the table's children and in UIElements, and placeholders always come
    /// last.
    /// </summary>
    public void PopulateInventoryTable()
    {
        // Unity's Destroy takes effect at the end of the frame, so the old cell objects remain
        // children of TableRectTransform while the new ones are parented during this call.
        foreach (Transform child in TableRectTransform)
        {
            Destroy(child.gameObject);
        }

        switch (InventoryType)
        {
            case InventoryMode.InventoryModeHammers:
                AddHammersCells();
                break;
            case InventoryMode.InventoryModeTools:
                AddToolsCells();
                break;
            case InventoryMode.InventoryModeMagicItems:
                AddMagicItemsCells();
                break;
            case InventoryMode.InventoryModeTalismans:
                AddTalismansCells();
                break;
            case InventoryMode.InventoryModeEnhancement:
                AddEnhancementsCells();
                break;
            case InventoryMode.InventoryModeOre:
                AddOreCells();
                break;
            // Crafting lists ores first, then enhancements.
            case InventoryMode.InventoryModeCrafting:
                AddOreCells();
                AddEnhancementsCells();
                break;
            case InventoryMode.InventoryModeAllGiftItems:
                AddMagicItemsCells();
                AddTalismansCells();
                AddOreCells();
                AddEnhancementsCells();
                break;
            case InventoryMode.InventoryModeAllItems:
                AddHammersCells();
                AddToolsCells();
                AddMagicItemsCells();
                AddTalismansCells();
                AddOreCells();
                AddEnhancementsCells();
                break;
            case InventoryMode.InventoryModeSalvageItems:
                AddHammersCells();
                AddToolsCells();
                break;
            case InventoryMode.InventoryModeRunes:
                AddRunesCells();
                break;
        }

        // Runs for every mode, including one that added no item cells.
        AddPlaceholderCells();
    }

    /// <summary>
    /// Linear search of the navigation elements that returns the first cell whose ItemID equals
    /// itemID, or null when none does.
    /// </summary>
    private UINavigationElementInventoryItem GetExistingCellForItemID(string itemID)
    {
        foreach (UINavigationElementInventoryItem cell in ItemsNavigationController.UIElements)
        {
            if (cell.ItemID == itemID)
            {
                return cell;
            }
        }

        return null;
    }

    /// <summary>
    /// Takes a cell from the pool or instantiates one, registers it with both the navigation
    /// controller and allCells, and parents it under TableRectTransform. Called without arguments,
    /// it produces the blank cell used for placeholders.
    /// </summary>
    private UINavigationElementInventoryItem AddCell(Sprite thumbnail = null, string itemID = null)
    {
        GameObject InventoryCellInstance;

        if(cellPool != null)
        {
            InventoryCellInstance = cellPool.GetCell();
        }
        else
        {
            InventoryCellInstance = Instantiate(InventoryCell);
        }

        var inventoryItem = InventoryCellInstance.GetComponent<UINavigationElementInventoryItem>();

        // The icon is hidden first and enabled only when a thumbnail is given, so a cell built
        // without one shows no icon whatever state its prefab or pool left it in.
        inventoryItem.Foreground.enabled = false;
        inventoryItem.ClickAutoSelects = ClickAutoSelects;

        if (thumbnail != null)
        {
            inventoryItem.Foreground.enabled = true;
            inventoryItem.Foreground.sprite = thumbnail;
        }

        if (itemID != null)
        {
            inventoryItem.ItemID = itemID;
        }

        // Passing false for worldPositionStays keeps the cell's local layout values instead of
        // preserving its world position under the new parent.
        inventoryItem.transform.SetParent(TableRectTransform, false);

        // The order of addition here is the order the navigation controller walks the cells.
        ItemsNavigationController.UIElements.Add(inventoryItem);
        
        allCells.Add(inventoryItem);

        return inventoryItem;
    }

    /// <summary>
    /// Enhancement cells take three states: the item count from the inventory, equipped when the
    /// delegate reports it in use for crafting, and available when the delegate allows it for the
    /// current weapon. Items the delegate rejects get no cell.
    /// </summary>
    private void AddEnhancementsCells()
    {
        var items = DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, Item.ItemType.Enhancement);

        for (int i = 0; i < items.Count; i++)
        {
            var enhancement = items[i];
            var enhancementItem = Globals.Content.Items.GetById(enhancement.ItemId);

            if (DelegateManager.ShouldAddItem(enhancementItem))
            {
                UINavigationElementInventoryItem cell = AddCell(enhancementItem.UISprite, enhancementItem.Id);

                cell.OnCellSelected += EnhancementCellSelected;
                cell.OnCellDeselected += CellDeselected;
                cell.OnCellClicked += EnhancementCellClicked;
                cell.OnCellMouseEntered += MouseEntered;
                cell.OnCellMouseExit += MouseExit;

                cell.RepresentedItemType = ItemType.ItemTypeEnhancements;
                cell.Weapon = null;

                cell.SetItemCount(DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(enhancement.ItemId));
                cell.UpdateEquipedState(DelegateManager.EnhancementIsEquipedInCrafting(enhancement.ItemId));
                cell.UpdateAvailableState(DelegateManager.EnhancementIsAvailableForWeapon(enhancement.ItemId));
            }
        }
    }

    /// <summary>
    /// Rune IDs come from Player.Runes rather than the inventory item lists; rune cells show a
    /// count of 0 and carry only an equipped-in-crafting state.
    /// </summary>
    private void AddRunesCells()
    {
        List<string> runeIDs = DorvinoGame.CurrentGame.Player.Runes.GetRuneIds();

        for (int i = 0; i < runeIDs.Count; i++)
        {
            string runeId = runeIDs[i];
	        var runeItem = Globals.Content.Items.GetById(runeId);
	        // A missing rune item is skipped, as is one the filter rejects.
	        if (!runeItem || !DelegateManager.ShouldAddItem(runeItem))
	        {
		        continue;
	        }

	        UINavigationElementInventoryItem cell = AddCell(runeItem.UISprite, runeItem.Id);

            cell.OnCellSelected += RuneCellSelected;
            cell.OnCellDeselected += CellDeselected;
            cell.OnCellClicked += RuneCellClicked;
            cell.OnCellMouseEntered += MouseEntered;
            cell.OnCellMouseExit += MouseExit;

            cell.RepresentedItemType = ItemType.ItemTypeRune;
            cell.Weapon = null;

            cell.SetItemCount(0);
            cell.UpdateEquipedState(DelegateManager.RuneIsEquipedInCrafting(runeId));
        }
    }

    /// <summary>
    /// Same pattern as AddEnhancementsCells, but with no availability state.
    /// </summary>
    private void AddOreCells()
    {
        var items = DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, Item.ItemType.Ore);

        for (int i = 0; i < items.Count; i++)
        {
            var ore = items[i];
            var oreItem = Globals.Content.Items.GetById(ore.ItemId);

            if (DelegateManager.ShouldAddItem(oreItem))
            {
                UINavigationElementInventoryItem cell = AddCell(oreItem.UISprite, oreItem.Id);

                cell.OnCellSelected += OreCellSelected;
                cell.OnCellDeselected += CellDeselected;
                cell.OnCellClicked += OreCellClicked;
                cell.OnCellMouseEntered += MouseEntered;
                cell.OnCellMouseExit += MouseExit;

                cell.RepresentedItemType = ItemType.ItemTypeOres;
                cell.Weapon = null;

                cell.SetItemCount(DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(ore.ItemId));
                cell.UpdateEquipedState(DelegateManager.OreIsEquipedInCrafting(ore.ItemId));
            }
        }
    }

    /// <summary>
    /// Besides count and equipped state, talisman cells are flagged as quest items when the item
    /// has the quest_item tag.
    /// </summary>
    private void AddTalismansCells()
    {
        var items = DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, Item.ItemType.Talisman);

        for (int i = 0; i < items.Count; i++)
        {
            var talisman = items[i];
            var talismanItem = Globals.Content.Items.GetById(talisman.ItemId);

            if (DelegateManager.ShouldAddItem(talismanItem))
            {
                UINavigationElementInventoryItem cell = AddCell(talismanItem.UISprite, talismanItem.Id);
                cell.SetItemCount(DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(talisman.ItemId));

                cell.OnCellSelected += TalismanCellSelected;
                cell.OnCellDeselected += CellDeselected;
                cell.OnCellClicked += TalismanCellClicked;
                cell.OnCellMouseEntered += MouseEntered;
                cell.OnCellMouseExit += MouseExit;

                cell.RepresentedItemType = ItemType.ItemTypeTalisman;
                cell.Weapon = null;

                cell.SetItemCount(DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(talisman.ItemId));
                cell.UpdateEquipedState(DorvinoGame.CurrentGame.Player.Inventory.TalismanIsEquiped(talisman.ItemId));
                cell.UpdateIsQuestItemState(talismanItem.Tags.HasTag("quest_item"));
            }
        }
    }

    private void AddMagicItemsCells()
    {
        var items = DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, Item.ItemType.Magic);

        for (int i = 0; i < items.Count; i++)
        {
            var magicItem = items[i];
            string itemID = magicItem.ItemId;
            var magicItemItem = Globals.Content.Items.GetById(itemID);

	        if (DelegateManager.ShouldAddItem(magicItemItem))
	        {
                UINavigationElementInventoryItem cell = AddCell(magicItemItem.UISprite, magicItemItem.Id);

                cell.OnCellSelected += MagicItemCellSelected;
                cell.OnCellDeselected += CellDeselected;
                cell.OnCellClicked += MagicCellClicked;
                cell.OnCellMouseEntered += MouseEntered;
                cell.OnCellMouseExit += MouseExit;

                cell.RepresentedItemType = ItemType.ItemTypeMagicItem;
                cell.Weapon = null;

                cell.SetItemCount(DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(magicItemItem.Id));
                // A magic item counts as equipped when its ID equals the inventory's
                // EquippedMagicItem ID.
                cell.UpdateEquipedState(itemID == DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem);
                cell.UpdateIsQuestItemState(magicItemItem.Tags.HasTag("quest_item"));
            }
        }
    }

    /// <summary>
    /// Weapons come straight from Inventory.Tools. Each tool is its own cell with a count of 1 and
    /// keeps its weapon object in cell.Weapon, which ToolCellClicked passes on instead of the ID.
    /// </summary>
    private void AddToolsCells()
    {
        var items = DorvinoGame.CurrentGame.Player.Inventory.Tools;

        for (int i = 0; i < items.Count; i++)
        {
            var tool = items[i];

            if (DelegateManager.ShouldAddWeapon(tool))
            {
                UINavigationElementInventoryItem cell = AddCell(tool.UISprite, tool.Id);

                cell.OnCellSelected += ToolCellSelected;
                cell.OnCellDeselected += CellDeselected;
                cell.OnCellClicked += ToolCellClicked;
                cell.OnCellMouseEntered += MouseEntered;
                cell.OnCellMouseExit += MouseExit;

                cell.SetItemCount(1);
                cell.Weapon = tool;
                cell.RepresentedItemType = ItemType.ItemTypeTool;
                // Durability hint taken from the weapon's data: the freshly-made and fragile
                // flags.
                cell.SetWeaponDurabilityHint(tool.Data.IsFreshlyMade(), tool.Data.IsFragile());

                if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTool != null)
                {
                    cell.UpdateEquipedState(tool.Data.Equals(DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.Data));
                }
                else
                {
                    cell.UpdateEquipedState(false);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors AddToolsCells for Inventory.Hammers, matching against the equipped hammer.
    /// </summary>
    private void AddHammersCells()
    {
        var items = DorvinoGame.CurrentGame.Player.Inventory.Hammers;

        for (int i = 0; i < items.Count; i++)
        {
            var hammer = items[i];

            if (DelegateManager.ShouldAddWeapon(hammer))
            {
                UINavigationElementInventoryItem cell = AddCell(hammer.UISprite, hammer.Id);

                cell.OnCellSelected += HammerCellSelected;
                cell.OnCellDeselected += CellDeselected;
                cell.OnCellClicked += HammerCellClicked;
                cell.OnCellMouseEntered += MouseEntered;
                cell.OnCellMouseExit += MouseExit;

                cell.SetItemCount(1);
                cell.Weapon = hammer;
                cell.RepresentedItemType = ItemType.ItemTypeHammer;
                cell.SetWeaponDurabilityHint(hammer.Data.IsFreshlyMade(), hammer.Data.IsFragile());

                if (DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer != null)
                {
                    cell.UpdateEquipedState(hammer.Data.Equals(DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.Data));
                }
                else
                {
                    cell.UpdateEquipedState(false);
                }
            }
        }
    }

    /// <summary>
    /// Pads the grid with blank cells: below one screen of cells it fills the whole screen,
    /// otherwise it completes the last row. With 4 items per line and 3 lines per screen the limit
    /// is 12, so 5 cells get 7 placeholders, 14 cells get 4 - 14 % 4 = 2, and 16 cells get none.
    /// </summary>
    private void AddPlaceholderCells()
    {
        int maximumContentLimit = ItemsNavigationController.NumberOfItemsPerLine * ItemsNavigationController.NumberOfLinesPerScreen;

        if (ItemsNavigationController.UIElements.Count < maximumContentLimit)
        {
            int numberOfCellsLeftToFillScreen = maximumContentLimit - ItemsNavigationController.UIElements.Count;

            for (int i = 0; i < numberOfCellsLeftToFillScreen; i++)
            {
                UINavigationElementInventoryItem cell = AddCell();
                // Only selection is wired, so placeholders forward no click, hover or deselection
                // to the delegate.
                cell.OnCellSelected += PlaceholderCellSelected;
                // The count label is blanked directly because SetItemCount is never called for
                // placeholders.
                cell.ItemCountText.text = string.Empty;
                cell.RepresentedItemType = ItemType.ItemTypePlaceholder;
            }
        }
        else if (ItemsNavigationController.UIElements.Count % ItemsNavigationController.NumberOfItemsPerLine != 0)
        {
            int numberOfCellsLeftToCompleteLine = ItemsNavigationController.NumberOfItemsPerLine - (ItemsNavigationController.UIElements.Count % ItemsNavigationController.NumberOfItemsPerLine);

            for (int i = 0; i < numberOfCellsLeftToCompleteLine; i++)
            {
                UINavigationElementInventoryItem cell = AddCell();
                cell.OnCellSelected += PlaceholderCellSelected;
                cell.ItemCountText.text = string.Empty;
                cell.RepresentedItemType = ItemType.ItemTypePlaceholder;
            }
        }
    }

    /// <summary>
    /// Forwards the hover to the delegate first, then to the table's own MouseEnter handling.
    /// </summary>
    private void MouseEntered(UINavigationElementInventoryItem cell)
    {
        DelegateManager.MouseEntered(cell);
        MouseEnter();
    }

    private void MouseExit(UINavigationElementInventoryItem cell)
    {
        DelegateManager.MouseExit(cell);
        MouseExit();
    }

    private void OreCellClicked(UINavigationElementInventoryItem cell, string oreID)
    {
        DelegateManager.OreCellClicked(cell, oreID);
    }

    private void EnhancementCellClicked(UINavigationElementInventoryItem cell, string enhancementID)
    {
        DelegateManager.EnhancementCellClicked(cell, enhancementID);
    }

    /// <summary>
    /// The hammer ID is ignored; the delegate receives the weapon object that AddHammersCells
    /// stored on the cell.
    /// </summary>
    private void HammerCellClicked(UINavigationElementInventoryItem cell, string hammerID)
    {
        DelegateManager.HammerCellClicked(cell, cell.Weapon);
    }

    private void ToolCellClicked(UINavigationElementInventoryItem cell, string toolID)
    {
        DelegateManager.ToolCellClicked(cell, cell.Weapon);
    }

    private void MagicCellClicked(UINavigationElementInventoryItem cell, string magicItemID)
    {
        DelegateManager.MagicItemCellClicked(cell, magicItemID);
    }

    private void TalismanCellClicked(UINavigationElementInventoryItem cell, string talismanID)
    {
        DelegateManager.TalismanCellClicked(cell, talismanID);
    }

    private void RuneCellClicked(UINavigationElementInventoryItem cell, string runeID)
    {
        DelegateManager.RuneCellClicked(cell, runeID);
    }

    /// <summary>
    /// Every selection handler keeps the same order: UpdateCell deselects the previous cell and
    /// syncs navigation, then CurrentSelectionID is set, then the delegate is told, so the delegate
    /// already sees the new ID.
    /// </summary>
    private void OreCellSelected(UINavigationElementInventoryItem cell, string oreID)
    {
        UpdateCell(cell);
        CurrentSelectionID = oreID;
        DelegateManager.OreCellSelected(cell);
    }

    private void EnhancementCellSelected(UINavigationElementInventoryItem cell, string enhancementID)
    {
        UpdateCell(cell);
        CurrentSelectionID = enhancementID;
        DelegateManager.EnhancementCellSelected(cell);
    }

    private void HammerCellSelected(UINavigationElementInventoryItem cell, string hammerID)
    {
        UpdateCell(cell);
        CurrentSelectionID = hammerID;
        DelegateManager.HammerCellSelected(cell);
    }

    private void ToolCellSelected(UINavigationElementInventoryItem cell, string toolID)
    {
        UpdateCell(cell);
        CurrentSelectionID = toolID;
        DelegateManager.ToolCellSelected(cell);
    }

    private void MagicItemCellSelected(UINavigationElementInventoryItem cell, string magicItemID)
    {
        UpdateCell(cell);
        CurrentSelectionID = magicItemID;
        DelegateManager.MagicItemCellSelected(cell);
    }

    private void TalismanCellSelected(UINavigationElementInventoryItem cell, string talismanID)
    {
        UpdateCell(cell);
        CurrentSelectionID = talismanID;
        DelegateManager.TalismanCellSelected(cell);
    }

    /// <summary>
    /// An empty slot clears CurrentSelectionID and passes no cell to the delegate.
    /// </summary>
    private void PlaceholderCellSelected(UINavigationElementInventoryItem cell, string id)
    {
        UpdateCell(cell);
        CurrentSelectionID = string.Empty;
        DelegateManager.PlaceholderCellSelected();
    }

    private void RuneCellSelected(UINavigationElementInventoryItem cell, string runeID)
    {
        UpdateCell(cell);
        CurrentSelectionID = runeID;
        DelegateManager.RuneCellSelected(cell);
    }

    /// <summary>
    /// Deselection reports through the delegate's placeholder callback, so losing a selection looks
    /// to the delegate the same as selecting an empty slot.
    /// </summary>
    private void CellDeselected(UINavigationElementInventoryItem cell, string id)
    {
        CurrentSelectionID = string.Empty;
        DelegateManager.PlaceholderCellSelected();
    }

    /// <summary>
    /// Deselects the previous cell only when a different cell is chosen, so selecting the same cell
    /// again leaves it selected. Clearing SliderIsMoved resumes auto-scroll, so BringCellInView
    /// then brings the newly selected cell into view.
    /// </summary>
    private void UpdateCell(UINavigationElementInventoryItem cell)
    {
        // The bool test on lastSelectedCell is Unity's object check, which is also false for a
        // cell that has been destroyed.
        if(lastSelectedCell && lastSelectedCell != cell)
        {
            lastSelectedCell.Deselected();
        }

        SliderIsMoved = false;
        lastSelectedCell = cell;
        ItemsNavigationController.UpdateNavigationIndexWithCell(cell);
    }

    /// <summary>
    /// The old UIElements are cleared before repopulating, otherwise placeholders and stale cells
    /// would pile up in navigation. Afterwards event InventoryRefreshed is posted so listeners can react once the
    /// table has been rebuilt.
    /// </summary>
    public void OnInventoryChanged(DorvinoEventArgs eventArgs)
    {
        ItemsNavigationController.UIElements.Clear();
        allCells.Clear();
        PopulateInventoryTable();

        if (ReselectCellOnInventoryChanged)
        {
            ItemsNavigationController.GetCurrentElement().Selected();
        }

        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryRefreshed, null);
    }

    /// <summary>
    /// Deselects whichever element the navigation controller currently points at; lastSelectedCell
    /// is left as it was.
    /// </summary>
    private void ClearSelection()
    {
        ItemsNavigationController.GetCurrentElement().Deselected();
    }

    /// <summary>
    /// Converts the current cell and the visible window into fractions of the table's height, then
    /// scrolls one step per frame toward the cell: up when its top lies above the window, down when
    /// its bottom lies below it. Example: with a table height of 1000, a cell anchored at y -100
    /// with height 100 spans 0.1 to 0.2. With offsetMax.y at 300 the window starts at 0.3, so 0.1
    /// &lt; 0.3 and verticalNormalizedPosition rises by AutoScrollSpeed times the UI frame time
    /// until the cell is in view.
    /// </summary>
    public void BringCellInView()
    {
        // An empty table has no current element to measure.
        if (ItemsNavigationController.UIElements.Count == 0) return; 

        // Auto-scroll is suspended while SliderIsMoved is set; ResetMenu and DisableAutoScolling
        // set it, and UpdateCell clears it.
        if (ItemsNavigationController.GetCurrentElement() && !SliderIsMoved)
        {
            currentCellRectTransform = ItemsNavigationController.GetCurrentElement().GetComponent<RectTransform>();
            float cellTopPositionNormalized = Mathf.Clamp((Mathf.Abs(currentCellRectTransform.anchoredPosition.y) / TableRectTransform.rect.height), 0.0f, 1.0f);
            float cellBottomPositionNormalized = Mathf.Clamp((Mathf.Abs(currentCellRectTransform.anchoredPosition.y) + currentCellRectTransform.rect.height) / TableRectTransform.rect.height, 0.0f, 1.0f);
            float visiblePositionMinNormalized = Mathf.Clamp(Mathf.Abs(TableRectTransform.offsetMax.y) / Mathf.Abs(TableRectTransform.rect.height), 0.0f, 1.0f);
            float visiblePositionMaxNormalized = Mathf.Clamp((TableRectTransform.rect.height - Mathf.Abs(TableRectTransform.offsetMin.y)) / Mathf.Abs(TableRectTransform.rect.height), 0.0f, 1.0f);

            if (cellTopPositionNormalized < visiblePositionMinNormalized)
            {
                // A higher normalized position is nearer the top, so adding moves the view up
                // toward the cell.
                TableScrollRect.verticalNormalizedPosition += AutoScrollSpeed * DorvinoTime.GetElapsedUITime();
            }
            else if (cellBottomPositionNormalized > visiblePositionMaxNormalized)
            {
                TableScrollRect.verticalNormalizedPosition -= AutoScrollSpeed * DorvinoTime.GetElapsedUITime();
            }
        }
    }

    /// <summary>
    /// Stops BringCellInView from scrolling until the next selection clears SliderIsMoved again.
    /// </summary>
    public void DisableAutoScolling()
    {
        SliderIsMoved = true;
    }

    /// <summary>
    /// Re-queries the crafting equip state for every navigation element by its ItemID, placeholders
    /// included; unlike UpdateCellsWithEquipState, there is no check of RepresentedItemType.
    /// </summary>
    public void UpdateEquipStateForEnhancements(){
        foreach (UINavigationElementInventoryItem cell in ItemsNavigationController.UIElements)
        {
            cell.UpdateEquipedState(DelegateManager.EnhancementIsEquipedInCrafting(cell.ItemID));
        }
    }

    /// <summary>
    /// Same as UpdateEquipStateForEnhancements, using the delegate's ore query.
    /// </summary>
    public void UpdateEquipStateForOres(){
        foreach (UINavigationElementInventoryItem cell in ItemsNavigationController.UIElements)
        {
            cell.UpdateEquipedState(DelegateManager.OreIsEquipedInCrafting(cell.ItemID));
        }
    }

    /// <summary>
    /// Same as UpdateEquipStateForEnhancements, using the delegate's rune query.
    /// </summary>
    public void UpdateEquipStateForRunes(){
        foreach (UINavigationElementInventoryItem cell in ItemsNavigationController.UIElements)
        {
            cell.UpdateEquipedState(DelegateManager.RuneIsEquipedInCrafting(cell.ItemID));
        }
    }
}
