/*
 * Runs the anvil screen where the player repairs or breaks down hammers and tools. The inventory
 * table lists only weapons forged from a real ore. Selecting one shows its details. Confirming it
 * moves focus to a repair/salvage panel, with costs drawn from the weapon's ore and an
 * inspector-set salvage list. Repair and salvage both pay through the same check-then-charge path,
 * and world upgrade flags scale their effects. After either action the table is rebuilt and
 * selection is restored or cleared. Salvaged items are handed back through persistent ItemReceived
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.events;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using dorvino.code.game.user_data;

/// <summary>
/// Acts as the inventory table's delegate, so the table calls back here for every cell event. Only
/// hammer and tool callbacks do real work; the other item kinds are ignored or reported as not
/// equipped.
/// </summary>
public class UISalvageController : InventoryDelegate, BreakdownConfirmationMenuDelegate, AnvilUpgradesManagerDelegate
{
    /// <summary>
    /// Tint applied to a resource background when the player holds less than a highlighted cost
    /// needs; otherwise the tint is white.
    /// </summary>
    [Header("Warning colors")]
    public Color DefaultTypeColor;
    public Color WarningColor;

    /// <summary>
    /// RepairCost is rebuilt for the selected weapon in UpdateRepairSalvageCost, so any entries set
    /// in the inspector are replaced. SalvageCost is kept as authored and charged for every
    /// breakdown.
    /// </summary>
    [Header("Service Cost")]
    public List<SlotCost> RepairCost;
    public List<SlotCost> SalvageCost;
    public GameObject CostTypePrefab;

    /// <summary>
    /// Chance passed to MathHelpers.Chance100 that a repair skips removing its ore cost; zero skips
    /// the roll entirely.
    /// </summary>
    public float RepairOreSaveChanceLevel1 = 0f;
    public float RepairOreSaveChanceLevel2 = 0f;

    /// <summary>
    /// Per-level chance that each losable enhancement is recovered on breakdown. Only the highest
    /// unlocked level is used.
    /// </summary>
    [Header("Salvage Upgrades Values")]
    public float SalvageChanceLevel1 = 10f;
    public float SalvageChanceLevel2 = 20f;
    public float SalvageChanceLevel3 = 35f;

    /// <summary>
    /// Cap on how many losable enhancements a breakdown can recover at each salvage level; a cap of
    /// zero skips the rolls.
    /// </summary>
    public int SalvageEhancementsCountLevel1 = 1;
    public int SalvageEhancementsCountLevel2 = 2;
    public int SalvageEhancementsCountLevel3 = 3;
      
    [Header("Repair Upgrades Values")]
    public float RepairDurabiltyLevel1 = 1.3f;
    public float RepairDurabiltyLevel2 = 1.5f;
    public float RepairDurabiltyLevel3 = 1.5f;
    /// <summary>
    /// Ore save chance for the third repair level, used the same way as the level 1 and 2 values.
    /// </summary>
    public float RepairOreSaveChanceLevel3 = 30f;

    [Header("Canvas")]
    public Canvas Canvas;

    /// <summary>
    /// The table that builds one navigation cell per inventory entry. It is repopulated after every
    /// repair or breakdown.
    /// </summary>
    [Header("Table Managers")]
    public InventoryTableViewManager AllItemsTableManager;

    /// <summary>
    /// Both buttons raise triggered, selected, deselected and clicked events. Those events drive
    /// cost highlighting and the two actions.
    /// </summary>
    [Header("Salvage Repair Buttons")]
    public UINavigationElementRepairSalvageButton RepairButton;
    public UINavigationElementRepairSalvageButton SalvageButton;

    /// <summary>
    /// Only one of these two controllers is enabled at a time. That decides whether input moves
    /// through the item list or the repair/salvage panel.
    /// </summary>
    [Header("Navigation Controllers")]
    public UIInventoryNavigationController AllItemsNavigationController;
    public UINavigationController RepairSalvageNavigationController;

    [Header("Actions Prompts")]
    [Header("Navigation Controllers")]
    public ControllerAwarePrompt CancelPrompt;
    public ControllerAwarePrompt AnvilUpgradesPrompt;
    public ControllerAwarePrompt SelectPrompt;

    /// <summary>
    /// Root of the repair/salvage panel, shown only while focus is on the right side.
    /// </summary>
    [Header("Current selection")]
    public GameObject SalvageRepairUI;
    public GameObject CurrentSelectionUI;

    public Image ItemThumbnail;
    public TextMeshProUGUI SelectedItemNameText;
    public TextMeshProUGUI SelectedItemTypeText;
    public TextMeshProUGUI SelectedItemDescriptionText;
    public GameObject SelectedItemEnhancementsContainer;
    public GameObject ItemEnhancementCell;

    /// <summary>
    /// Detail panels swapped by button selection. The cost roots are refilled with prefab cells
    /// whenever a weapon is chosen.
    /// </summary>
    [Header("Repair/Salvage details")]
    public GameObject RepairDetailsScreen;
    public GameObject RepairCostRoot;
    public GameObject SalvageDetailsScreen;
    public GameObject SalvageCostRoot;
    public GameObject ItemAlreadyRepairedWarning;

    [Header("Breakdown Confirmation")]
    public BreakdownConfirmationManager BreakdownConfirmationManager;

    /// <summary>
    /// Backgrounds swapped on the resource counters to highlight the types that the hovered service
    /// costs.
    /// </summary>
    [Header("Current Inventory")]
    public Sprite DefaultItemBackground;
    public Sprite HighlightItemBackground;

    public TextMeshProUGUI CurrentKopeksText;
    public Image KopeksBackground;

    public TextMeshProUGUI CurrentIronText;
    public Image IronBackground;

    public TextMeshProUGUI CurrentBronzeText;
    public Image BronzeBackground;

    public TextMeshProUGUI CurrentCopperText;
    public Image CopperBackground;

    public TextMeshProUGUI CurrentGoldText;
    public Image GoldBackground;

    public TextMeshProUGUI CurrentSilverText;
    public Image SilverBackground;

    /// <summary>
    /// Per-level icons and texts locked or unlocked by UpdateRepairSalvageLevels from the anvil
    /// upgrade world flags.
    /// </summary>
    [Header("Repair/Salvage Skill")]
    public Image RepairLevel1Icon;
    public Image RepairLevel2Icon;
    public Image RepairLevel3Icon;

    public TextMeshProUGUI RepairLevel1Title;
    public TextMeshProUGUI RepairLevel1Desc;

    public TextMeshProUGUI RepairLevel2Title;
    public TextMeshProUGUI RepairLevel2Desc;

    public TextMeshProUGUI RepairLevel3Title;
    public TextMeshProUGUI RepairLevel3Desc;


    public Image SalvageLevel1Icon;
    public Image SalvageLevel2Icon;
    public Image SalvageLevel3Icon;

    public TextMeshProUGUI SalvageLevel1Title;
    public TextMeshProUGUI SalvageLevel1Desc;

    public TextMeshProUGUI SalvageLevel2Title;
    public TextMeshProUGUI SalvageLevel2Desc;

    public TextMeshProUGUI SalvageLevel3Title;
    public TextMeshProUGUI SalvageLevel3Desc;

    public Sprite LockedIndicator;
    public Sprite UnlockedIndicator;

    public Color SkillLevelUnlockedColor;
    public Color SkillLevelLockedColor;
    public Color SkillLevelTitleUnlockedColor;

    /// <summary>
    /// Left means the item list has focus; right means the repair/salvage panel does. OnClose reads
    /// it to step back instead of closing.
    /// </summary>
    [HideInInspector]
    public FocusTarget CurrentFocusTarget;

    //
    // Private
    //
    private const String UniqueName = "UISalvageController";

    /// <summary>
    /// Set by ResetSalvageScreen. Most methods, including IsUsingController, read it, so the screen
    /// must be reset before use.
    /// </summary>
    private PlayerController playerController;
    private InputData inputData;

    /// <summary>
    /// The cell last highlighted in the list, set by the hammer/tool selected callbacks. Breakdown
    /// removes the weapon this cell holds.
    /// </summary>
    private UINavigationElementInventoryItem currentSelectedCell = null;

    /// <summary>
    /// The weapon committed for repair or salvage. Null while the player is only browsing, which is
    /// how the hover callbacks tell the two states apart.
    /// </summary>
    private Weapon CurrentSelectedWeapon = null;

    private String CurrentSelectionID = String.Empty;
    private int indexOfCurrentCell = -1;

    /// <summary>
    /// Holds the value returned when ResetSalvageScreen switches post-processing to Regular.
    /// </summary>
    private PostProcType cachedPostProcEffect;

    /// <summary>
    /// Kept in a field so the same delegate instance is passed to the event bus every frame.
    /// </summary>
    private DorvinoBusSystem.FrameEventCallback OnInventoryChanged_cb;
    /// <summary>
    /// Item IDs gathered during a breakdown, emptied by GiveSalvagedItems once each has been
    /// posted.
    /// </summary>
    private List<String> itemsToBeRecovered;

    private UISalvageScreenManager UISalvageScreenManager;

    /// <summary>
    /// Set after a controller-driven repair or breakdown so the next inventory change re-highlights
    /// the current list element once.
    /// </summary>
    private bool reselectCellOnInventoryChange = false;
    /// <summary>
    /// Set when the upgrades screen closes, so the next hammer/tool selection callback is swallowed
    /// instead of handled.
    /// </summary>
    private bool backFromUpgradesScreen = false;

    /// <summary>
    /// Which side of the screen owns input.
    /// </summary>
    public enum FocusTarget
    {
        FocusTargetLeft,
        FocusTargetRight
    }

    //
    // Unity
    //

    private void Start()
    {
        // Prompts
        AnvilUpgradesPrompt.OnUserAction += OnAnvilUpgrades;
        SelectPrompt.OnUserAction        += OnSelect;
        CancelPrompt.OnUserAction        += OnClose;

        // Crafting service buttons
        RepairButton.OnCellTriggered  += RepairButtonTriggered;
        RepairButton.OnCellSelected   += RepairButtonSelected;
        RepairButton.OnCellDeselected += RepairButtonDeselected;
        RepairButton.OnCellClicked    += RepairButtonClicked;

        SalvageButton.OnCellTriggered  += SalvageButtonTriggered;
        SalvageButton.OnCellSelected   += SalvageButtonSelected;
        SalvageButton.OnCellDeselected += SalvageButtonDeselected;
        SalvageButton.OnCellClicked    += SalvageButtonClicked;

        // This list must exist before any breakdown, so Start has to run before the first salvage.
        OnInventoryChanged_cb = OnInventoryChanged;

        itemsToBeRecovered = new List<String>();
    }

    private void Destroy()
    {
        // Prompts
        AnvilUpgradesPrompt.OnUserAction -= OnAnvilUpgrades;
        SelectPrompt.OnUserAction        -= OnSelect;
        CancelPrompt.OnUserAction        -= OnClose;

        // Crafting service buttons
        RepairButton.OnCellTriggered  -= RepairButtonTriggered;
        RepairButton.OnCellSelected   -= RepairButtonSelected;
        RepairButton.OnCellDeselected -= RepairButtonDeselected;
        RepairButton.OnCellClicked    -= RepairButtonClicked;

        SalvageButton.OnCellTriggered  -= SalvageButtonTriggered;
        SalvageButton.OnCellSelected   -= SalvageButtonSelected;
        SalvageButton.OnCellDeselected -= SalvageButtonDeselected;
        SalvageButton.OnCellClicked    -= SalvageButtonClicked;
    }

    /// <summary>
    /// Each frame, drains the persistent InventoryChanged events queued for this controller's
    /// unique name into OnInventoryChanged.
    /// </summary>
    private void Update()
    {
        DorvinoBusSystem busSystem = Globals.Instance.Events;
        busSystem.ProcessPersistentEvents(DorvinoEvents.InventoryChanged, UniqueName, OnInventoryChanged_cb);
    }
#region Methods

    /// <summary>
    /// Entry point each time the screen opens. The player reference is stored first because the
    /// prompt setup and the controller check both read it. Focus goes back to the left list with
    /// nothing committed, counters refresh without highlights, and controller users get the first
    /// list element pre-selected.
    /// </summary>
    public void ResetSalvageScreen(PlayerController playerController, UISalvageScreenManager UISalvageScreenManager)
    {
        DorvinoEventsHelper.PostUISoundEvent(UISfx.RadialWheelOpen);

        // The returned effect is cached before switching to the Regular post-process.
        this.cachedPostProcEffect = Globals.Instance.PostProcEffects.TransitionTo(PostProcType.Regular);

        this.playerController = playerController;
        this.UISalvageScreenManager = UISalvageScreenManager;

        inputData = playerController.GetComponent<InputData>();

        UpdatePrompts(playerController);
        AllItemsTableManager.ResetMenu(playerController, this);
        Canvas.gameObject.SetActive(true);

        AllItemsNavigationController.enabled = true;
        RepairSalvageNavigationController.enabled = false;

        currentSelectedCell = null;
        CurrentSelectedWeapon = null;

        CurrentFocusTarget = FocusTarget.FocusTargetLeft;

        UpdateUIState();

        UpdateCurrentResources(null);

        UpdateUIForNoSelection();

        UpdateRepairSalvageLevels();

        AllItemsTableManager.ItemsNavigationController.DeselectAllHighlightedButtons();
        // Mouse users start with nothing highlighted. Controller users need a focused element, but
        // only when the list has at least one.
        if (IsUsingController() && AllItemsNavigationController.UIElements.Count > 0)
        {
            AllItemsNavigationController.SelectElementAtIndex(0);
        }
    }

    /// <summary>
    /// Runs after the table has been rebuilt. If the navigation's current element is not the
    /// tracked cell, it calls Selected on that element once and clears the flag, so focus lands on
    /// a live cell.
    /// </summary>
    private void OnInventoryChanged(DorvinoEventArgs eventArgs)
    {
        if (reselectCellOnInventoryChange && currentSelectedCell != AllItemsNavigationController.GetCurrentElement())
        {
            reselectCellOnInventoryChange = false;
            AllItemsNavigationController.GetCurrentElement().Selected();
        }
    }

    /// <summary>
    /// On a controller with focus on the right panel, cancel steps back to the list view. In every
    /// other case it closes the whole menu.
    /// </summary>
    private void OnClose(ControllerAwarePrompt sender)
    {
        if (IsUsingController() && CurrentFocusTarget == FocusTarget.FocusTargetRight)
        {
            UpdateCurrentResources(null);
            AllItemsNavigationController.enabled = true;
            RepairSalvageNavigationController.enabled = false;
            UpdateUIForWeaponDetails();
        }
        else
        {
            UISalvageScreenManager.CloseMenu();
        }
    }

    private void OnSalvage(ControllerAwarePrompt sender)
    {
        ShowBreakdownConfirmation();
    }

    /// <summary>
    /// Resets this screen first, then opens the upgrades menu on top of it. The menu gets this
    /// controller as its delegate so it can call AnvilUpgradesScreenClosed.
    /// </summary>
    private void OnAnvilUpgrades(ControllerAwarePrompt sender)
    {
        ResetSalvageScreen(playerController, UISalvageScreenManager);
        AnvilUpgradesArgs arg = new AnvilUpgradesArgs()
        {
            MenuName = "anvil_upgrades_menu",
            IsFirstMenu = false,
            AnvilUpgradesManagerDelegate = this,
            PlayerController = playerController
        };
        DorvinoEventsHelper.PostAddMenuEvent(playerController, "anvil_upgrades_menu", arg);
    }

    /// <summary>
    /// Commits the highlighted cell's weapon and hands input to the repair/salvage panel. With
    /// nothing highlighted the prompt does nothing.
    /// </summary>
    private void OnSelect(ControllerAwarePrompt sender)
    {
        if (currentSelectedCell)
        {
            AllItemsNavigationController.enabled = false;
            RepairSalvageNavigationController.enabled = true;

            CurrentSelectedWeapon = currentSelectedCell.Weapon;
            UpdateRepairSalvageCost();
            UpdateUIForSalvageRepair();
        }
    }

    public void OnCloseClicked()
    {
        OnClose(null);
    }

    public void OnAnvilUpgradesCliked()
    {
        OnAnvilUpgrades(null);
    }

    /// <summary>
    /// Repairs the committed weapon. A freshly made weapon returns before any payment is taken.
    /// </summary>
    private void RepairButtonTriggered(UINavigationElementRepairSalvageButton cell)
    {
        if (CurrentSelectedWeapon.Data.IsFreshlyMade())
        {
            return;
        }

        // Upgrade flags are checked highest first, so only the best unlocked level applies. For
        // example, with repair_1 and repair_2 set, durability is RepairDurabiltyLevel2 (1.5 by
        // default) and the ore save chance is RepairOreSaveChanceLevel2.
        float durabilty = 1f;
        float chanceToSaveOre = 0f;
        if (DorvinoGame.CurrentGame.WorldFlags.HasFlag("anvil_upgrade_repair_3"))
        {
            durabilty = RepairDurabiltyLevel3;
            chanceToSaveOre = RepairOreSaveChanceLevel3;
        }
        else if (DorvinoGame.CurrentGame.WorldFlags.HasFlag("anvil_upgrade_repair_2"))
        {
            durabilty = RepairDurabiltyLevel2;
            chanceToSaveOre = RepairOreSaveChanceLevel2;
        }
        else if (DorvinoGame.CurrentGame.WorldFlags.HasFlag("anvil_upgrade_repair_1"))
        {
            durabilty = RepairDurabiltyLevel1;
            chanceToSaveOre = RepairOreSaveChanceLevel1;
        }

        // Execute the payment for the service
        if (!ExecutePayment(RepairCost, chanceToSaveOre))
        {
            // A shortfall leaves both the weapon and the inventory untouched.
            return;
        }

        CurrentSelectedWeapon.Data.RepairWeapon(durabilty);

        AllItemsNavigationController.enabled = true;
        // The old navigation elements are cleared before the table repopulates, so the rebuilt
        // cells are not added after stale ones.
        AllItemsNavigationController.UIElements.Clear();
        AllItemsTableManager.PopulateInventoryTable();

        UpdateCurrentResources(null);

        // Focus
        CurrentFocusTarget = FocusTarget.FocusTargetLeft;
        // Controller users keep a highlighted cell, and the flag makes OnInventoryChanged
        // re-select it once the inventory event arrives. Mouse users drop back to an empty
        // selection.
        if (IsUsingController())
        {
            AllItemsNavigationController.GetCurrentElement().Selected();
            reselectCellOnInventoryChange = true;
        }
        else
        {
            currentSelectedCell = null;
            CurrentSelectedWeapon = null;
            UpdateUIForNoSelection();
        }
    }

    /// <summary>
    /// Highlights the repair cost on the resource counters and shows only the repair details.
    /// </summary>
    private void RepairButtonSelected(UINavigationElementRepairSalvageButton cell)
    {
        UpdateCurrentResources(RepairCost);

        RepairDetailsScreen.SetActive(true);
        SalvageDetailsScreen.SetActive(false);
    }

    private void RepairButtonDeselected(UINavigationElementRepairSalvageButton cell)
    {
        UpdateCurrentResources(null);

        RepairDetailsScreen.SetActive(false);
        SalvageDetailsScreen.SetActive(false);
    }

    private void RepairButtonClicked(UINavigationElementRepairSalvageButton cell)
    {
        RepairButtonTriggered(null);
    }

    private void SalvageButtonTriggered(UINavigationElementRepairSalvageButton cell)
    {
        ShowBreakdownConfirmation();
    }

    private void SalvageButtonSelected(UINavigationElementRepairSalvageButton cell)
    {
        UpdateCurrentResources(SalvageCost);

        RepairDetailsScreen.SetActive(false);
        SalvageDetailsScreen.SetActive(true);
    }

    private void SalvageButtonDeselected(UINavigationElementRepairSalvageButton cell)
    {
        UpdateCurrentResources(null);

        RepairDetailsScreen.SetActive(false);
        SalvageDetailsScreen.SetActive(false);
    }

    private void SalvageButtonClicked(UINavigationElementRepairSalvageButton cell)
    {
        ShowBreakdownConfirmation();
    }

    /// <summary>
    /// Non-weapon callbacks are empty, and the equipped queries always return false, because the
    /// list offers only hammers and tools here.
    /// </summary>
    public override void EnhancementCellClicked(UINavigationElementInventoryItem cell, string enhancementID)
    {
    }

    public override void EnhancementCellSelected(UINavigationElementInventoryItem cell)
    {
    }

    public override bool EnhancementIsAvailableForWeapon(string enhancementID)
    {
        return false;
    }

    public override bool EnhancementIsEquipedInCrafting(string enhancementID)
    {
        return false;
    }

    /// <summary>
    /// Clicking a different cell commits its weapon and opens the repair/salvage panel. Clicking
    /// the committed cell again un-commits it and returns to the detail view. currentSelectedCell
    /// itself is tracked by HammerCellSelected, not here.
    /// </summary>
    public override void HammerCellClicked(UINavigationElementInventoryItem cell, Weapon hammer)
    {
        if (currentSelectedCell != cell)
        {
            cell.Selected();

            CurrentSelectedWeapon = cell.Weapon;
            UpdateRepairSalvageCost();
            UpdateUIForSalvageRepair();

        }
        else
        {
            cell.Deselected();

            currentSelectedCell = null;
            CurrentSelectedWeapon = null;

            UpdateUIForWeaponDetails();
        }
    }

    public override void MagicItemCellClicked(UINavigationElementInventoryItem cell, string magicItemID)
    {
    }

    public override void MagicItemCellSelected(UINavigationElementInventoryItem cell)
    {
    }

    public override void OreCellClicked(UINavigationElementInventoryItem cell, string oreID)
    {
    }

    public override void OreCellSelected(UINavigationElementInventoryItem cell)
    {
    }

    public override bool OreIsEquipedInCrafting(string oreID)
    {
        return false;
    }

    /// <summary>
    /// Clears both selection fields and destroys the enhancement rows, so no stale details stay
    /// visible for an empty slot.
    /// </summary>
    public override void PlaceholderCellSelected()
    {
        CurrentSelectedWeapon = null;
        currentSelectedCell = null;

        foreach (Transform child in SelectedItemEnhancementsContainer.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        UpdateUIForNoSelection();
    }

    public override bool ShouldAddItem(Item itemToBeAdded)
    {
        return true;
    }

    /// <summary>
    /// Weapons whose ore ID is "ore_none" are never listed, because repair cost and salvage output
    /// both come from the weapon's ore.
    /// </summary>
    public override bool ShouldAddWeapon(Weapon weaponToBeAdded)
    {
        return weaponToBeAdded.Data.OreId != "ore_none";
    }

    public override void TalismanCellClicked(UINavigationElementInventoryItem cell, string talismanID)
    {
    }

    public override void TalismanCellSelected(UINavigationElementInventoryItem cell)
    {
    }

    /// <summary>
    /// Same toggle as HammerCellClicked. When un-committing, this path also rewrites the
    /// description and type text from the cell's weapon.
    /// </summary>
    public override void ToolCellClicked(UINavigationElementInventoryItem cell, Weapon tool)
    {
        if (currentSelectedCell != cell)
        {
            cell.Selected();

            CurrentSelectedWeapon = cell.Weapon;
            UpdateRepairSalvageCost();
            UpdateUIForSalvageRepair();

        }
        else
        {
            cell.Deselected();

            currentSelectedCell = null;
            CurrentSelectedWeapon = null;

            UpdateWeaponDescription(cell.Weapon);
            UpdateSelectedItemType(cell.Weapon);
            UpdateUIForWeaponDetails();
        }
    }

    /// <summary>
    /// Tracks the highlighted cell, shows its details, stores its ID and list index, and reveals
    /// the upgrades prompt.
    /// </summary>
    public override void HammerCellSelected(UINavigationElementInventoryItem cell)
    {
        // HACK: Work around for when empty slots are selected in the scroll view it will move the selected item to the top 
        // resulting in the AllItemsTableManager.DisableAutoScolling() to have the scroll view lock up.
        if (backFromUpgradesScreen)
        {
            // Consumes the one-shot flag from AnvilUpgradesScreenClosed, so this selection is
            // dropped and all highlights are cleared.
            backFromUpgradesScreen = false;
            AllItemsNavigationController.DeselectAllHighlightedButtons();
            return;
        }

        UpdateUIForWeaponDetails();
        currentSelectedCell = cell;

        AnvilUpgradesPrompt.gameObject.SetActive(true);

        UpdateWeaponDescription(cell.Weapon);
        UpdateSelectedItemType(cell.Weapon);

        CurrentSelectionID = cell.ItemID;

        indexOfCurrentCell = AllItemsNavigationController.CurrentSelectedItemIndex();
    }

    /// <summary>
    /// Mirrors HammerCellSelected for tool cells, including the one-shot skip after returning from
    /// the upgrades screen.
    /// </summary>
    public override void ToolCellSelected(UINavigationElementInventoryItem cell)
    {
        // HACK: Work around for when empty slots are selected in the scroll view it will move the selected item to the top 
        // resulting in the AllItemsTableManager.DisableAutoScolling() to have the scroll view lock up.
        if (backFromUpgradesScreen)
        {
            backFromUpgradesScreen = false;
            AllItemsNavigationController.DeselectAllHighlightedButtons();
            return;
        }

        UpdateUIForWeaponDetails();
        currentSelectedCell = cell;

        AnvilUpgradesPrompt.gameObject.SetActive(true);

        UpdateWeaponDescription(cell.Weapon);
        UpdateSelectedItemType(cell.Weapon);

        CurrentSelectionID = cell.ItemID;

        indexOfCurrentCell = AllItemsNavigationController.CurrentSelectedItemIndex();
    }

    /// <summary>
    /// Mouse hover previews a weapon's details only while nothing is committed, so a commit is
    /// never overwritten by hovering.
    /// </summary>
    public override void MouseEntered(UINavigationElementInventoryItem cell)
    {
        if (CurrentSelectedWeapon == null)
        {
            UpdateWeaponDescription(cell.Weapon);
            UpdateSelectedItemType(cell.Weapon);
            UpdateUIForWeaponDetails();
        }
    }

    /// <summary>
    /// On leaving a cell, restores the committed weapon's text if there is one; otherwise it clears
    /// the details as for an empty slot.
    /// </summary>
    public override void MouseExit(UINavigationElementInventoryItem cell)
    {
        if (CurrentSelectedWeapon != null)
        {
            UpdateWeaponDescription(CurrentSelectedWeapon);
            UpdateSelectedItemType(CurrentSelectedWeapon);
        }
        else
        {
            PlaceholderCellSelected();
        }
    }

    public override void RuneCellSelected(UINavigationElementInventoryItem cell)
    {
    }

    public override void RuneCellClicked(UINavigationElementInventoryItem cell, string runeID)
    {
    }

    public override bool RuneIsEquipedInCrafting(string runeID)
    {
        return false;
    }

    /// <summary>
    /// Closes the confirmation dialog and gives input back: all prompts are enabled, and both
    /// navigation controllers are enabled together.
    /// </summary>
    public void HideBreakdownConfirmation()
    {
        BreakdownConfirmationManager.gameObject.SetActive(false);
        SetActiveStateForPrompts(true);
        SetActiveStateForNavigationControllers(true);
    }

    /// <summary>
    /// Opens the confirmation only if the salvage cost can be paid, so the dialog never appears for
    /// a breakdown that would fail.
    /// </summary>
    public void ShowBreakdownConfirmation()
    {
        if (!ThePlayerHasTheNeededResources(SalvageCost))
        {
            return;
        }

        BreakdownConfirmationManager.ResetMenu(playerController, this);
        BreakdownConfirmationManager.gameObject.SetActive(true);

        // Prompts and both navigation controllers are disabled while the dialog is up, so input
        // goes only to the dialog.
        SetActiveStateForPrompts(false);
        SetActiveStateForNavigationControllers(false);
    }

    /// <summary>
    /// Destroys the highlighted weapon after charging the salvage cost. It queues the weapon's ore
    /// plus any recovered enhancements, rebuilds the table and posts the queued items.
    /// </summary>
    public void Breakdown()
    {
        if (currentSelectedCell == null)
        {
            return;
        }

        // Execute payment for the service
        if (!ExecutePayment(SalvageCost))
        {
            // The check here repeats the one done when the dialog opened, since resources may have
            // changed. No save chance is passed, so every salvage cost line is always removed.
            return;
        }

        UpdateCurrentResources(null);

        // With no salvage flag set, the chance and cap both stay zero, so only the ore and
        // unlosable enhancements come back.
        float chanceToSaveReward = 0f;
        int numbeOfEnchanementsToAdd = 0;
        if (DorvinoGame.CurrentGame.WorldFlags.HasFlag("anvil_upgrade_salvage_3"))
        {
            chanceToSaveReward = SalvageChanceLevel3;
            numbeOfEnchanementsToAdd = SalvageEhancementsCountLevel3;
        }
        else if(DorvinoGame.CurrentGame.WorldFlags.HasFlag("anvil_upgrade_salvage_2"))
        {
            chanceToSaveReward = SalvageChanceLevel2;
            numbeOfEnchanementsToAdd = SalvageEhancementsCountLevel2;
        }
        else if (DorvinoGame.CurrentGame.WorldFlags.HasFlag("anvil_upgrade_salvage_1"))
        {
            chanceToSaveReward = SalvageChanceLevel1;
            numbeOfEnchanementsToAdd = SalvageEhancementsCountLevel1;
        }

        // Enhancements whose item definition has CannotBeLost are always recovered, with no roll
        // and no count against the cap. IDs with no definition are skipped.
        foreach (var enhancement in currentSelectedCell.Weapon.Data.ForgedEnhancements)
        {
            var ench = Globals.Content.Items.GetById(enhancement);
            if(ench != null && ench.CannotBeLost)
            {
                itemsToBeRecovered.Add(enhancement);
            }
        }

        if (numbeOfEnchanementsToAdd > 0)
        {
            int addedEnhancementsCount = 0;
            // Each losable enhancement gets its own roll, in forged order, until the cap is
            // reached. Example at level 2 (chance 20, cap 2) with three losable enhancements: if
            // the first two rolls succeed the loop breaks, and the third is never rolled.
            foreach (var enhancement in currentSelectedCell.Weapon.Data.ForgedEnhancements)
            {
                var ench = Globals.Content.Items.GetById(enhancement);
                if (ench != null && !ench.CannotBeLost && MathHelpers.Chance100(chanceToSaveReward))
                {
                    itemsToBeRecovered.Add(enhancement);
                    addedEnhancementsCount++;
                }
            
            
                if(addedEnhancementsCount == numbeOfEnchanementsToAdd)
                {
                    break;
                }
            }
        }
        

        // The ore the weapon was forged from is always returned, one entry regardless of cost or
        // upgrades.
        itemsToBeRecovered.Add(currentSelectedCell.Weapon.Data.OreId);

        // Hammer and tool cells are removed by the weapon's unique ID. Any other cell type removes
        // nothing.
        switch (currentSelectedCell.RepresentedItemType)
        {
            case ItemType.ItemTypeHammer:
                DorvinoGame.CurrentGame.Player.Inventory.RemoveHammer(currentSelectedCell.Weapon.Data.UniqueId, playerController.Entity);
                break;

            case ItemType.ItemTypeTool:
                DorvinoGame.CurrentGame.Player.Inventory.RemoveTool(currentSelectedCell.Weapon.Data.UniqueId, playerController.Entity);
                break;
        }

        // Rebuilds the table and then restores focus the same way RepairButtonTriggered does.
        AllItemsNavigationController.enabled = true;
        AllItemsNavigationController.UIElements.Clear();
        AllItemsTableManager.PopulateInventoryTable();

        UpdateCurrentResources(null);

        // Focus
        CurrentFocusTarget = FocusTarget.FocusTargetLeft;
        if (IsUsingController())
        {
            AllItemsNavigationController.GetCurrentElement().Selected();
            reselectCellOnInventoryChange = true;
        }
        else
        {
            currentSelectedCell = null;
            CurrentSelectedWeapon = null;
            UpdateUIForNoSelection();
        }

        // Items are posted only after the weapon has been removed and the table rebuilt.
        GiveSalvagedItems();
    }

    /// <summary>
    /// The dialog is hidden even when Breakdown returns early, so input is always handed back.
    /// </summary>
    public void ConfirmBreakdown()
    {
        // Execute the breakdown
        Breakdown();

        // Close the confirmation screen
        HideBreakdownConfirmation();
    }

    public void CancelBreakdown()
    {
        HideBreakdownConfirmation();
    }

    /// <summary>
    /// Rebuilds the repair cost as one unit of the committed weapon's ore, then respawns the cost
    /// cells for both panels. With no committed weapon it does nothing.
    /// </summary>
    void UpdateRepairSalvageCost()
    {
        if(CurrentSelectedWeapon == null)
        {
            return;
        }

        RepairCost.Clear();

        SlotCost data = new SlotCost();
        // The icon ID is the ore ID with its "ore_" prefix removed, so "ore_iron" looks up the
        // icon "iron". The item type keeps the full ID for inventory counts.
        data.CostIconID = CurrentSelectedWeapon.Data.OreId.Replace("ore_", string.Empty);
        data.CostItemType = CurrentSelectedWeapon.Data.OreId;
        data.CostValue = 1;
        RepairCost.Add(data);

        // Unity destroys these objects at the end of the frame, so the old cells stay as children
        // until then.
        foreach(Transform child in RepairCostRoot.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        foreach (Transform child in SalvageCostRoot.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        foreach (var item in RepairCost)
        {

            GameObject go = CostTypePrefab.Spawn(RepairCostRoot.transform);
            CraftingSlotCostCell cell = go.GetComponent<CraftingSlotCostCell>();
            cell.CostThumbnail.sprite = Globals.Instance.CostIconData.GetIconForID(item.CostIconID);
            cell.CostText.text = item.CostValue.ToString();
        }

        // SalvageCost is not rebuilt here; only its display cells are respawned.
        foreach (var item in SalvageCost)
        {

            GameObject go = CostTypePrefab.Spawn(SalvageCostRoot.transform);
            CraftingSlotCostCell cell = go.GetComponent<CraftingSlotCostCell>();
            cell.CostThumbnail.sprite = Globals.Instance.CostIconData.GetIconForID(item.CostIconID);
            cell.CostText.text = item.CostValue.ToString();
        }
    }

    /// <summary>
    /// Marks each repair and salvage level locked or unlocked on its own, based on whether its
    /// upgrade flag has the state "true". Titles and descriptions use separate unlocked colors.
    /// </summary>
    void UpdateRepairSalvageLevels()
    {
        bool isRepair1Available = DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_repair_1", "true");
        bool isRepair2Available = DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_repair_2", "true");
        bool isRepair3Available = DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_repair_3", "true");

        bool isSalvage1Available = DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_salvage_1", "true");
        bool isSalvage2Available = DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_salvage_2", "true");
        bool isSalvage3Available = DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_salvage_3", "true");

        RepairLevel1Icon.sprite = !isRepair1Available ? LockedIndicator : UnlockedIndicator;
        RepairLevel2Icon.sprite = !isRepair2Available ? LockedIndicator : UnlockedIndicator;
        RepairLevel3Icon.sprite = !isRepair3Available ? LockedIndicator : UnlockedIndicator;

        RepairLevel1Title.color = !isRepair1Available ? SkillLevelLockedColor : SkillLevelTitleUnlockedColor;
        RepairLevel1Desc.color = !isRepair1Available ? SkillLevelLockedColor : SkillLevelUnlockedColor;

        RepairLevel2Title.color = !isRepair2Available ? SkillLevelLockedColor : SkillLevelTitleUnlockedColor;
        RepairLevel2Desc.color = !isRepair2Available ? SkillLevelLockedColor : SkillLevelUnlockedColor;

        RepairLevel3Title.color = !isRepair3Available ? SkillLevelLockedColor : SkillLevelTitleUnlockedColor;
        RepairLevel3Desc.color = !isRepair3Available ? SkillLevelLockedColor : SkillLevelUnlockedColor;


        SalvageLevel1Icon.sprite = !isSalvage1Available ? LockedIndicator : UnlockedIndicator;
        SalvageLevel2Icon.sprite = !isSalvage2Available ? LockedIndicator : UnlockedIndicator;
        SalvageLevel3Icon.sprite = !isSalvage3Available ? LockedIndicator : UnlockedIndicator;

        SalvageLevel1Title.color = !isSalvage1Available ? SkillLevelLockedColor : SkillLevelTitleUnlockedColor;
        SalvageLevel1Desc.color = !isSalvage1Available ? SkillLevelLockedColor : SkillLevelUnlockedColor;

        SalvageLevel2Title.color = !isSalvage2Available ? SkillLevelLockedColor : SkillLevelTitleUnlockedColor;
        SalvageLevel2Desc.color = !isSalvage2Available ? SkillLevelLockedColor : SkillLevelUnlockedColor;

        SalvageLevel3Title.color = !isSalvage3Available ? SkillLevelLockedColor : SkillLevelTitleUnlockedColor;
        SalvageLevel3Desc.color = !isSalvage3Available ? SkillLevelLockedColor : SkillLevelUnlockedColor;
    }

    #endregion
    #region Private Methods

    /// <summary>
    /// Refreshes the coin and five ore counters. When a cost list is given, it also highlights each
    /// matching counter and tints it with the warning color if the player holds too little.
    /// </summary>
    private void UpdateCurrentResources(List<SlotCost> currentCosts)
    {
        // Each call puts every background sprite back to the default, so only the costs passed in
        // stay highlighted.
        KopeksBackground.sprite = DefaultItemBackground;
        IronBackground.sprite = DefaultItemBackground;
        BronzeBackground.sprite = DefaultItemBackground;
        CopperBackground.sprite = DefaultItemBackground;
        GoldBackground.sprite = DefaultItemBackground;
        SilverBackground.sprite = DefaultItemBackground;

        CurrentKopeksText.text = DorvinoGame.CurrentGame.Player.NrOfCoins.ToString();

        CurrentIronText.text = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount("ore_iron").ToString();
        CurrentBronzeText.text = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount("ore_bronze").ToString();
        CurrentCopperText.text = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount("ore_copper").ToString();
        CurrentGoldText.text = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount("ore_gold").ToString();
        CurrentSilverText.text = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount("ore_silver").ToString();

        // A null list only refreshes the counts; this is how the deselect handlers clear the
        // highlight.
        if (currentCosts == null)
        {
            return;
        }

        // Cost types other than "kopek" and the five ore IDs are ignored here. A cost of 3
        // "ore_iron" with 2 held, for example, turns the iron background to the warning color.
        foreach (var item in currentCosts)
        {
            if (item.CostItemType == "kopek")
            {
                KopeksBackground.sprite = HighlightItemBackground;
                bool hasEnough = DorvinoGame.CurrentGame.Player.NrOfCoins >= item.CostValue;
                KopeksBackground.color = !hasEnough ? WarningColor : Color.white;
            }

            if (item.CostItemType == "ore_iron")
            {
                IronBackground.sprite = HighlightItemBackground;
                bool hasEnough = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(item.CostItemType) >= item.CostValue;
                IronBackground.color = !hasEnough ? WarningColor : Color.white;
            }

            if (item.CostItemType == "ore_bronze")
            {
                BronzeBackground.sprite = HighlightItemBackground;
                bool hasEnough = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(item.CostItemType) >= item.CostValue;
                BronzeBackground.color = !hasEnough ? WarningColor : Color.white;
            }

            if (item.CostItemType == "ore_copper")
            {
                CopperBackground.sprite = HighlightItemBackground;
                bool hasEnough = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(item.CostItemType) >= item.CostValue;
                CopperBackground.color = !hasEnough ? WarningColor : Color.white;
            }

            if (item.CostItemType == "ore_gold")
            {
                GoldBackground.sprite = HighlightItemBackground;
                bool hasEnough = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(item.CostItemType) >= item.CostValue;
                GoldBackground.color = !hasEnough ? WarningColor : Color.white;
            }

            if (item.CostItemType == "ore_silver")
            {
                SilverBackground.sprite = HighlightItemBackground;
                bool hasEnough = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(item.CostItemType) >= item.CostValue;
                SilverBackground.color = !hasEnough ? WarningColor : Color.white;
            }
        }
    }

    /// <summary>
    /// Posts one persistent ItemReceived event per queued ID for this player, then empties the
    /// queue. A duplicated ID produces two events and therefore two items.
    /// </summary>
    private void GiveSalvagedItems()
    {
        foreach(var enhancementId in itemsToBeRecovered)
        {
            ItemReceivedEventArgs e = new ItemReceivedEventArgs();
            e.EntityId = playerController.EntityId;
            e.ItemId = enhancementId;
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemReceived, e);
        }

        itemsToBeRecovered.Clear();
    }

    /// <summary>
    /// Toggles the prompt components. The dialog uses this to block and later restore input.
    /// </summary>
    private void SetActiveStateForPrompts(bool isActive)
    {
        AnvilUpgradesPrompt.enabled = isActive;
        CancelPrompt.enabled = isActive;
        AnvilUpgradesPrompt.enabled = isActive;
        SelectPrompt.enabled = isActive;
    }

    /// <summary>
    /// Both controllers share one state here. When the dialog closes, the right panel's navigation
    /// is re-enabled along with the list.
    /// </summary>
    private void SetActiveStateForNavigationControllers(bool isActive)
    {
        AllItemsNavigationController.enabled = isActive;
        RepairSalvageNavigationController.enabled = isActive;
    }

    /// <summary>
    /// Clears the container and adds one row for the weapon's ore, using the weapon-specific hint.
    /// It then adds one row per forged enhancement, counting no more slots than the weapon
    /// definition has. With three slots and two forged enhancements, for example, it shows the ore
    /// row plus two.
    /// </summary>
    void AddWeaponEnhancementsDescriptions(Transform container, Weapon weapon)
    {

        foreach (Transform child in container)
        {
            GameObject.Destroy(child.gameObject);
        }


        // An ore ID with no item definition simply gets no row.
        Item weaponOreData = Globals.Content.Items.GetById(weapon.Data.OreId);
        if (weaponOreData != null)
        {
            CreateWeaponEhancementCell(weaponOreData, weapon.Definition.GetNameId());
        }

        for (int i = 0; i < weapon.Definition.NumberOfSlots; i++)
        {
            if (i < weapon.Data.ForgedEnhancements.Count)
            {
                Item weaponEhancementData = Globals.Content.Items.GetById(weapon.Data.ForgedEnhancements[i]);
                if (weaponEhancementData != null)
                {
                    CreateWeaponEhancementCell(weaponEhancementData);
                }
            }
        }
    }

    /// <summary>
    /// Primary weapons read as Hammer and Secondary as Tool. Any other weapon type leaves the
    /// previous text in place.
    /// </summary>
    void UpdateSelectedItemType(Weapon weapon)
    {
        switch (weapon.Definition.WeaponType)
        {
            case WeaponType.Primary:
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Hammer");
                break;
            case WeaponType.Secondary:
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Tool");
                break;
        }
    }

    /// <summary>
    /// Makes the table visible and turns off its auto-scrolling while this screen uses it.
    /// </summary>
    void UpdateUIState()
    {
        AllItemsTableManager.gameObject.SetActive(true);
        AllItemsTableManager.DisableAutoScolling();
    }

    /// <summary>
    /// Fills the detail panel from the weapon: thumbnail, name, type label and enhancement rows,
    /// then the description text.
    /// </summary>
    void UpdateWeaponDescription(Weapon weapon)
    {
        ItemThumbnail.enabled = true;
        ItemThumbnail.sprite = weapon.UISprite;
        SelectedItemNameText.text = weapon.DisplayName;

        if (weapon.Definition.WeaponType == WeaponType.Primary)
        {
            SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Hammer");
        }
        else
        {
            SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Tool");
        }

        SelectedItemDescriptionText.gameObject.SetActive(true);

        AddWeaponEnhancementsDescriptions(SelectedItemEnhancementsContainer.transform, weapon);

        // If the text has an I2 Localize component, the term key is set so the localization system
        // resolves the text. Otherwise the weapon's description text is written directly.
        Localize locParam = SelectedItemDescriptionText.GetComponent<Localize>();
        if (locParam != null)
        {
            locParam.SetTerm(weapon.ExtraDescriptionTextKey);
        }
        else
        {
            SelectedItemDescriptionText.text = weapon.ExtraDescriptionText;
        }
    }

    /// <summary>
    /// Passes the player to every prompt and navigation controller under this object, including
    /// inactive ones. This lets each one show and read that player's input device.
    /// </summary>
    private void UpdatePrompts(PlayerController playerController)
    {
        ControllerAwarePrompt[] prompts = GetComponentsInChildren<ControllerAwarePrompt>(true);
        if (prompts == null)
        {
            return;
        }

        foreach (var p in prompts)
        {
            p.SetPlayerController(playerController);
        }

        UpdateNavigationControllers(playerController);
    }

    protected void UpdateNavigationControllers(PlayerController controller)
    {
        UINavigationController[] navControllers = GetComponentsInChildren<UINavigationController>(true);

        if (navControllers == null)
            return;

        foreach (var n in navControllers)
        {
            n.UpdatePlayerController(controller);
        }
    }


    /// <summary>
    /// Spawns one enhancement row in the details container. Passing a weapon ID switches the row to
    /// the weapon-specific hint, which is used for the ore row.
    /// </summary>
    private void CreateWeaponEhancementCell(Item itemData, string weaponId = null)
    {
		GameObject ehanLine = Instantiate(ItemEnhancementCell);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the new parent.
        ehanLine.transform.SetParent(SelectedItemEnhancementsContainer.transform, false);
        EhancementProperty ehanPropertyComp = ehanLine.GetComponent<EhancementProperty>();
        ehanPropertyComp.EnhancementThumbnail.enabled = true;
        ehanPropertyComp.EnhancementThumbnail.sprite = itemData.UISprite;
		ehanPropertyComp.EnhancementDescription.text = weaponId != null ? itemData.GetWeaponisedDisplayHint(weaponId) : itemData.DisplayHint;
	}


    /// <summary>
    /// Three screen states follow. Here nothing is shown and focus is on the list. Each state also
    /// resets the right panel's navigation data.
    /// </summary>
    private void UpdateUIForNoSelection()
    {
        CurrentFocusTarget = FocusTarget.FocusTargetLeft;
        CurrentSelectionUI.SetActive(false);
        SalvageRepairUI.SetActive(false);
        ItemAlreadyRepairedWarning.SetActive(false);

        RepairSalvageNavigationController.ResetNavigationData();
    }

    /// <summary>
    /// Detail view: the item and its enhancement rows are shown, and the repair/salvage panel is
    /// hidden.
    /// </summary>
    private void UpdateUIForWeaponDetails()
    {
        CurrentFocusTarget = FocusTarget.FocusTargetLeft;
        CurrentSelectionUI.SetActive(true);
        SelectedItemEnhancementsContainer.SetActive(true);
        SalvageRepairUI.SetActive(false);
        ItemAlreadyRepairedWarning.SetActive(false);

        RepairSalvageNavigationController.ResetNavigationData();
    }

    /// <summary>
    /// Action view: the enhancement rows are swapped for the repair/salvage panel, and focus moves
    /// to the right. It needs a committed weapon.
    /// </summary>
    private void UpdateUIForSalvageRepair()
    {
        CurrentFocusTarget = FocusTarget.FocusTargetRight;
        CurrentSelectionUI.SetActive(true);
        SelectedItemEnhancementsContainer.SetActive(false);
        SalvageRepairUI.SetActive(true);

        // The already-repaired warning is shown only for freshly made weapons, which
        // RepairButtonTriggered refuses to repair.
        if (CurrentSelectedWeapon.Data.IsFreshlyMade())
        {
            ItemAlreadyRepairedWarning.SetActive(true);
        }
    }

    /// <summary>
    /// Called by the upgrades menu as its delegate. It arms the one-shot selection skip and redraws
    /// the level indicators, since upgrades may have been bought.
    /// </summary>
    public void AnvilUpgradesScreenClosed()
    {
        backFromUpgradesScreen = true;
        UpdateRepairSalvageLevels();
    }

    /// <summary>
    /// Any last active device not named "Mouse" or "Keyboard" counts as a controller.
    /// </summary>
    public bool IsUsingController()
    {
        var deviceName = playerController.GetLastActiveController().name;
        if (deviceName == "Mouse" || deviceName == "Keyboard")
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// All costs are checked before anything is taken, so a shortfall never leaves a half-paid
    /// service.
    /// </summary>
    private bool ExecutePayment(List<SlotCost> costArray, float chanceToSaveOre = 0f)
    {
        // Make sure the player has the needed resources
        if(!ThePlayerHasTheNeededResources(costArray))
        {
            return false;
        }

        // Execute the payment
        foreach (SlotCost item in costArray)
        {
            // Costs of type "kopek" are charged as gold and are never saved by the ore chance.
            if (item.CostItemType == "kopek")
            {
                Globals.Instance.GameActions.ChangeGold(playerController.Entity, -item.CostValue);
            }
            else
            {
                // A zero chance skips the roll. Otherwise each ore cost line rolls on its own, and
                // a success keeps that whole line's amount.
                if(chanceToSaveOre == 0f || !MathHelpers.Chance100(chanceToSaveOre))
                {
                    Globals.Instance.GameActions.RemoveItem(playerController.Entity, item.CostItemType, item.CostValue);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns false at the first cost the player cannot cover. An empty cost list passes.
    /// </summary>
    private bool ThePlayerHasTheNeededResources(List<SlotCost> costArray)
    {
        // Check if the player has the needed resources
        foreach (SlotCost item in costArray)
        {
            if (item.CostItemType == "kopek")
            {
                if (DorvinoGame.CurrentGame.Player.NrOfCoins < item.CostValue)
                {
                    return false;
                }
            }
            else if (DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(item.CostItemType) < item.CostValue)
            {
                return false;
            }
        }

        return true;
    }
}
#endregion
