/*
 * Drives a character-screen inventory panel. It shows one table of owned items per tab and reacts
 * when a cell in that table is selected or clicked. It equips or unequips hammers, tools, magic
 * items and talismans through the player's inventory, then redraws the gear slots, talisman icons
 * and avatar. Table managers and navigation controllers call back into the overridden delegate
 * methods, which store the chosen cell in currentSelectedCell; the prompt and click handlers then
 * act on that stored cell, while InventoryType picks which table, navigation controller and tab
 * sprite are live. Opening the favourites or details screen locks the character screen and
 * disables prompts and the current navigation controller until the matching close method restores
 * them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.ui;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;
using TMPro;

namespace dorvino.code.game
{
    /// <summary>
    /// Serves as delegate both for the inventory tables, which report selections and clicks here,
    /// and for the weapon details screen opened from it.
    /// </summary>
    public class InventoryMenuManager : InventoryDelegate, DetailsScreenDelegate
    {
        #region Table Managers

        /// <summary>
        /// One table per tab except the all-items tab; UpdateUIState keeps only the table of the
        /// current mode active.
        /// </summary>
        [Header("Table Managers")]
        public InventoryTableViewManager HammersTableManager;
        public InventoryTableViewManager ToolsTableManager;
        public InventoryTableViewManager MagicItemTableManager;
        public InventoryTableViewManager TalismansTableManager;
        public InventoryTableViewManager CraftingItemTableManager;

        #endregion

        #region Nav Prompts

        /// <summary>
        /// These prompts step InventoryType left or right, but only onto the modes that the cycling
        /// loops do not skip.
        /// </summary>
        [Header("Nav Prompts")]
        public ControllerAwarePrompt InventoryLeftTabPrompt;

        public ControllerAwarePrompt InventoryRightTabPrompt;

        #endregion

        #region Action Prompts

        /// <summary>
        /// Equip, unequip, details and favourites are shown or hidden per selected cell by the
        /// selection handlers; CloseActionPrompt is only enabled or disabled here, never shown or
        /// hidden.
        /// </summary>
        [Header("Action Prompts")]
        public ControllerAwarePrompt EquipActionPrompt;
        public ControllerAwarePrompt UnequipActionPrompt;
        public ControllerAwarePrompt DetailsActionPrompt;
        public ControllerAwarePrompt CloseActionPrompt;
        public ControllerAwarePrompt FavouritesActionPrompt;

        #endregion

        #region Tabs

        /// <summary>
        /// Each tab image is swapped between its selected and unselected sprite by UpdateUIState.
        /// </summary>
        [Header("Tabs")]
        public Image AllItemsTab;
        public Image HammersTab;
        public Image ToolsTab;
        public Image MagicItemsTab;
        public Image TalismansTab;
        public Image CraftingTab;

        #endregion

        #region Tab Selection Indicators

        [Header("Tab Selection Indicators")]
        public Sprite SelectedAllItemsTabSprite;
        public Sprite UnselectedAllItemsTabSprite;
        public Sprite SelectedHammersTabSprite;
        public Sprite UnselectedHammersTabSprite;
        public Sprite SelectedToolsTabSprite;
        public Sprite UnselectedToolsTabSprite;
        public Sprite UnselectedMagicItemsTabSprite;
        public Sprite SelectedMagicItemsTabSprite;
        public Sprite UnselectedTalismansTabSprite;
        public Sprite SelectedTalismansTabSprite;
        public Sprite UnselectedCraftingTabSprite;
        public Sprite SelectedCraftingTabSprite;

        #endregion

        #region Current selection

        /// <summary>
        /// Panel describing the cell currently selected in the table; it is filled by
        /// UpdateWeaponDescription or UpdateItemDescription and emptied by ClearItemDescription.
        /// </summary>
        [Header("Current selection")]
        public Image SelectedItemThumbnail;

        public TextMeshProUGUI SelectedItemNameText;
        public TextMeshProUGUI SelectedItemValueText;
        public TextMeshProUGUI SelectedItemTypeText;
        public TextMeshProUGUI SelectedItemDescriptionText;
        public TextMeshProUGUI SelectedText;
        /// <summary>
        /// Receives slot cells instantiated from ItemEnhancementCell; that prefab must have a child
        /// named "thumbnail" with an Image, since UpdateWeaponEnhancementSlots looks it up by that
        /// name.
        /// </summary>
        public GameObject SelectedItemEnhancementsContainer;
        public GameObject ItemEnhancementCell;
        public GameObject SelectedItemValue;
        #endregion

        #region Current equiped

        /// <summary>
        /// Panel describing the item equipped in the slot matching the selected cell's kind;
        /// talisman, ore, enhancement and placeholder selections reset it to its empty state.
        /// </summary>
        [Header("Current equiped")]
        public Image EquipedItemThumbnail;

        public TextMeshProUGUI EquipedItemNameText;
        public TextMeshProUGUI EquipedItemTypeText;
        public TextMeshProUGUI EquipedItemDescriptionText;
        public TextMeshProUGUI EquipedText;
        public GameObject EquippedItemEnhancementsContainer;

        #endregion

        #region Current gear

        /// <summary>
        /// UpdateCurrentGear disables each of these thumbnails whenever its slot is empty.
        /// </summary>
        [Header("Current gear")]
        public Image EquipedHammerThumbnail;

        public Image EquipedToolThumbnail;
        public Image EquipedMagicItemThumbnail;

        #endregion

        #region Current Talismans

        /// <summary>
        /// Only each element's Foreground image is used here, showing the talisman held in
        /// inventory slots 0, 1 and 2 respectively.
        /// </summary>
        [Header("Current Talismans")]
        public UINavigationElementInventoryItem FirstTalisman;

        public UINavigationElementInventoryItem SecondTalisman;
        public UINavigationElementInventoryItem ThirdTalisman;

        #endregion

        #region Navigation Controllers

        /// <summary>
        /// The per-mode controller is picked by GetCurrentNavigationController; every controller
        /// under this object, inactive ones included, also gets the player through
        /// UpdateNavigationControllers.
        /// </summary>
        [Header("Navigation Controllers")]
        public UIInventoryNavigationController AllItemsNavigationController;

        public UIInventoryNavigationController HammersNavigationController;
        public UIInventoryNavigationController ToolsNavigationController;
        public UIInventoryNavigationController MagicItemsNavigationController;
        public UIInventoryNavigationController TalismansNavigationController;
        public UIInventoryNavigationController CraftingNavigationController;
        public UIInventoryNavigationController EquipTalismansNavigationController;

        #endregion

        #region Zaldezo Avatars

        /// <summary>
        /// HammerHeadVFXRoot parents the trail object built by AddHammerTrail; AvatarEquipment
        /// receives the equipped hammer, tool and magic item graphics in UpdateAvatar.
        /// </summary>
        [Header("Zaldezo Avatars")]
        public GameObject HammerHeadVFXRoot;
        public EquipmentUtility AvatarEquipment;

        #endregion

        #region Currency Count

        /// <summary>
        /// Refreshed from the player's coin and body part totals on each UpdateUIState call.
        /// </summary>
        [Header("Currency Count")]
        public TextMeshProUGUI CoinCount;

        public TextMeshProUGUI BodyPartCount;

        #endregion

        #region Focus indicators

        /// <summary>
        /// The gear frame matching the selected cell's type gets its highlighted sprite and all
        /// others their default one; the three talisman frames are always switched together.
        /// </summary>
        [Header("Focus indicators")]
        public Image HammerFocus;

        public Image MagicItemFocus;
        public Image ToolFocus;
        public Image TalismanFocus_1;
        public Image TalismanFocus_2;
        public Image TalismanFocus_3;
        public Sprite HighlightedHammerFocus;
        public Sprite DefaultHammerFocus;
        public Sprite HighlightedMagicItemFocus;
        public Sprite DefaultMagicItemFocus;
        public Sprite HighlightedToolFocus;
        public Sprite DefaultToolFocus;
        public Sprite HighlightedTalismanFocus;
        public Sprite DefaultTalismanFocus;

        #endregion

        #region Details Menu

        /// <summary>
        /// Opened by ShowDetailsScreen with CurrentSelectedWeapon and closed by HideDetailsScreen.
        /// </summary>
        [Header("Details Menu")]
        public WeaponDetailsMenuManager WeaponDetailsMenuManager;

        #endregion

        #region Char Screen Manager

        /// <summary>
        /// Its ScreenCanBeClosedByUser, FavMenuIsOnScreen and tab navigation flags are cleared
        /// while a sub-screen is open and set back on close.
        /// </summary>
        [Header("Char Screen Manager")]
        public CharacterScreenManager CharScreenManager;

        #endregion

        #region Breakdown Confirmation

        [Header("Breakdown Confirmation")]
        public BreakdownConfirmationManager BreakdownConfirmationManager;

        #endregion

        /// <summary>
        /// Identifies this listener when asking the event bus for pending persistent events.
        /// </summary>
        private const string UniqueName = "inventory_menu_manager";
        private PlayerController playerController;
        /// <summary>
        /// Last hammer or tool selected; other kinds of selection do not clear it, and
        /// ShowDetailsScreen passes it to the details menu.
        /// </summary>
        private Weapon CurrentSelectedWeapon;
        /// <summary>
        /// Hammers is the starting mode and the one ResetMenu returns to.
        /// </summary>
        private InventoryMode InventoryType = InventoryMode.InventoryModeHammers;
        /// <summary>
        /// Current trail object under HammerHeadVFXRoot, or null before the first AddHammerTrail.
        /// </summary>
        private GameObject hammerHeadVFX = null;
        /// <summary>
        /// Cell the last selection callback reported; a placeholder selection sets it to null,
        /// which makes the equip, unequip and favourites actions return early.
        /// </summary>
        private UINavigationElementInventoryItem currentSelectedCell = null;
        /// <summary>
        /// Built once in Start and reused by Update every frame, so the same delegate instance is
        /// handed to the bus each time.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback UpdateCurrentEquipment_cb;
        /// <summary>
        /// Taken from the player in UpdatePlayerController; while it is null, item prices use a
        /// multiplier of 1.
        /// </summary>
        private CharacterStats stats;

        /// <summary>
        /// Subscribes the six prompt handlers and builds the bus callback; CloseActionPrompt gets
        /// no handler here.
        /// </summary>
        private void Start()
        {
            UpdateCurrentEquipment_cb = new DorvinoBusSystem.FrameEventCallback(UpdateCurrentEquipment);
            InventoryLeftTabPrompt.OnUserAction += ChangeTabToLeft;
            InventoryRightTabPrompt.OnUserAction += ChangeTabToRight;
            EquipActionPrompt.OnUserAction += OnEquip;
            UnequipActionPrompt.OnUserAction += OnUnequip;
            DetailsActionPrompt.OnUserAction += OnDetails;
            FavouritesActionPrompt.OnUserAction += OnFavourites;
        }


        /// <summary>
        /// Removes exactly the handlers Start added; the two lists must stay in step or a handler
        /// stays attached.
        /// </summary>
        private void Destroy()
        {
            InventoryLeftTabPrompt.OnUserAction -= ChangeTabToLeft;
            InventoryRightTabPrompt.OnUserAction -= ChangeTabToRight;
            EquipActionPrompt.OnUserAction -= OnEquip;
            UnequipActionPrompt.OnUserAction -= OnUnequip;
            DetailsActionPrompt.OnUserAction -= OnDetails;
            FavouritesActionPrompt.OnUserAction -= OnFavourites;
        }

        /// <summary>
        /// Polls the bus every frame for three change events; any of them redraws talismans, gear
        /// slots and avatar through UpdateCurrentEquipment.
        /// </summary>
        private void Update()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HammerChanged, UniqueName, UpdateCurrentEquipment_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.SecondaryWeaponChanged, UniqueName, UpdateCurrentEquipment_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.MagicItemChanged, UniqueName, UpdateCurrentEquipment_cb);
        }

        /// <summary>
        /// Returns the menu to the hammers tab with fresh tables. The three per-item action prompts
        /// are hidden until a cell is selected; the favourites prompt keeps whatever state it had.
        /// </summary>
        public void ResetMenu()
        {
            InventoryType = InventoryMode.InventoryModeHammers;

            EquipActionPrompt.gameObject.SetActive(false);
            UnequipActionPrompt.gameObject.SetActive(false);
            DetailsActionPrompt.gameObject.SetActive(false);

            // Each table gets the current playerController and this as its delegate, so
            // UpdatePlayerController has to run before this method.
            ToolsTableManager.ResetMenu(playerController, this);
            MagicItemTableManager.ResetMenu(playerController, this);
            TalismansTableManager.ResetMenu(playerController, this);
            CraftingItemTableManager.ResetMenu(playerController, this);
            HammersTableManager.ResetMenu(playerController, this);
            // Runs after InventoryType is set to hammers, so it re-enables the hammers navigation
            // controller along with the prompts and tab navigation.
            HideDetailsScreen();
            UpdateUIState();
            UpdateAvatar();
        }

        /// <summary>
        /// Stores the player, caches its CharacterStats for price scaling, then points every prompt
        /// and navigation controller under this object at that player.
        /// </summary>
        public void UpdatePlayerController(PlayerController playerController)
        {
            this.playerController = playerController;
            stats = playerController.GetComponent<CharacterStats>();
            UpdatePrompts(InventoryLeftTabPrompt.gameObject, 
                InventoryRightTabPrompt.gameObject, 
                EquipActionPrompt.gameObject, 
                UnequipActionPrompt.gameObject, 
                DetailsActionPrompt.gameObject);
            UpdateNavigationControllers(playerController);
        }

        /// <summary>
        /// Sets the player on the prompt under each passed object, then on every
        /// ControllerAwarePrompt under this object, inactive ones included, so a prompt named in
        /// both places is set twice.
        /// </summary>
        protected void UpdatePrompts(params GameObject[] prompts)
        {
            foreach (GameObject prompt in prompts)
            {
                // GetComponentInChildren also checks the object itself first, so a GameObject that
                // carries the prompt directly is found.
                var controller = prompt.GetComponentInChildren<ControllerAwarePrompt>();
                controller.SetPlayerController(playerController, 0f);
            }
            
            var promptsArray = GetComponentsInChildren<ControllerAwarePrompt>(true);
            if (null == promptsArray)
            {
                return;
            }
            
            foreach (var prompt in promptsArray)
            {
                prompt.SetPlayerController(playerController, 0f);
            }
        }

        /// <summary>
        /// Forwards the player to all navigation controllers below this object, inactive ones
        /// included, so tabs not yet shown already have it.
        /// </summary>
        protected void UpdateNavigationControllers(PlayerController controller)
        {
            var navigationControllers = GetComponentsInChildren<UIInventoryNavigationController>(true);
            if (null == navigationControllers)
            {
                return;
            }
            
            foreach (var navigationController in navigationControllers)
            {
                navigationController.UpdatePlayerController(controller);
            }
        }

        /// <summary>
        /// The event arguments are ignored; any of the three change events leads to the same full
        /// redraw.
        /// </summary>
        private void UpdateCurrentEquipment(DorvinoEventArgs args)
        {
            UpdateCurrentEquipedTalismans();
            UpdateCurrentGear();
            UpdateAvatar();
        }

        /// <summary>
        /// Steps one mode to the left with wrap-around, then keeps stepping while the index lands
        /// on an excluded mode. totalLength counts enum names, so the arithmetic relies on
        /// InventoryMode values running from 0 without gaps. For example, from index 0 the first
        /// step gives -1, which wraps to totalLength - 1.
        /// </summary>
        public void ChangeTabToLeft(ControllerAwarePrompt sender)
        {
            var totalLength = Enum.GetNames(typeof(InventoryMode)).Length;
            var index = (int)InventoryType;
            index--;
            index = (index >= 0) ? index : (totalLength - 1);

            // Skips every mode except the ones not listed here, so cycling left only lands on tabs
            // such as talismans; runes are skipped as well. If every value were in this list the
            // loop would never end, so at least one mode must stay reachable.
            while (index == (int)InventoryMode.InventoryModeAllItems || index == (int)InventoryMode.InventoryModeHammers || index == (int)InventoryMode.InventoryModeCrafting || index == (int)InventoryMode.InventoryModeMagicItems || index == (int)InventoryMode.InventoryModeTools || index == (int)InventoryMode.InventoryModeRunes)
            {
                index--;
                index = (index >= 0) ? index : (totalLength - 1);
            }

            // index is kept between 0 and totalLength - 1 before the cast, and UpdateUIState then
            // redraws tabs, tables and focus for the new mode.
            InventoryType = (InventoryMode)index;
            UpdateUIState();
        }

        /// <summary>
        /// Mirror of ChangeTabToLeft: steps right, wraps from totalLength back to 0, and skips
        /// excluded modes; for example, an index that reaches totalLength becomes 0.
        /// </summary>
        public void ChangeTabToRight(ControllerAwarePrompt sender)
        {
            var totalLength = Enum.GetNames(typeof(InventoryMode)).Length;
            var index = (int)InventoryType;
            index++;
            index = (index >= totalLength) ? 0 : index;

            // Lists the same modes as the loop in ChangeTabToLeft, so both directions stop on the
            // same set of tabs.
            while (index == (int)InventoryMode.InventoryModeAllItems || index == (int)InventoryMode.InventoryModeHammers || index == (int)InventoryMode.InventoryModeTools || index == (int)InventoryMode.InventoryModeMagicItems || index == (int)InventoryMode.InventoryModeCrafting || index == (int)InventoryMode.InventoryModeRunes)
            {
                index++;
                index = (index >= totalLength) ? 0 : index;
            }

            InventoryType = (InventoryMode)index;
            UpdateUIState();
        }

        /// <summary>
        /// Opens the favourites menu for the selected hammer, tool or magic item by posting a
        /// persistent FavouritesMenuOpen event. Hammers and tools pass the Weapon and magic items
        /// pass their item ID, leaving the other field null.
        /// </summary>
        protected virtual void OnFavourites(ControllerAwarePrompt sender)
        {
            if (null == currentSelectedCell)
            {
                //there's no need to notify user to make an selection
                return;
            }
            
            Weapon weapon = null;
            string magictemID = null;
            
            switch (currentSelectedCell.RepresentedItemType)
            {
                case ItemType.ItemTypeHammer:
                case ItemType.ItemTypeTool:
                    weapon = currentSelectedCell.Weapon;
                    break;
                case ItemType.ItemTypeMagicItem:
                    magictemID = currentSelectedCell.ItemID;
                    break;
                default:
                    //there's no reason to navigate to favs because no item was selected
                    return;
            }

            // Locks the character screen and disables input before posting; FavouritsMenuClosed is
            // the method here that clears these flags again.
            CharScreenManager.ScreenCanBeClosedByUser = false;
            CharScreenManager.FavMenuIsOnScreen = true;
            
            SetActiveStateForPrompts(false);
            SetActiveStateForNavigationControllers(false);
            
            // The event carries this manager and the player controller along with the item to add.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FavouritesMenuOpen, new FavouritesMenuEventArgs
            {
                InventoryMenuManager = this,
                PlayerController = playerController,
                FavoritesScreenType = FavoritesScreenType.FavoritesScreenTypeAddItem,
                WeaponToBeAdded = weapon,
                MagictemToBeAddedID = magictemID,
            });
        }

        /// <summary>
        /// Opens the weapon details screen for CurrentSelectedWeapon.
        /// </summary>
        protected virtual void OnDetails(ControllerAwarePrompt sender)
        {
            ShowDetailsScreen();
        }

        /// <summary>
        /// Unequips the selected item's slot on the player's entity, then re-runs the matching
        /// selection handler so the prompts swap from unequip to equip and the equipped panel shows
        /// the emptied slot.
        /// </summary>
        protected virtual void OnUnequip(ControllerAwarePrompt sender)
        {
            if (null == currentSelectedCell)
            {
                return;
            }

            switch (currentSelectedCell.RepresentedItemType)
            {
                case ItemType.ItemTypeHammer:
                    DorvinoGame.CurrentGame.Player.Inventory.UnequipHammer(playerController.Entity);
                    HammerCellSelected(currentSelectedCell);
                    // Unequipping a hammer also takes the trail object off HammerHeadVFXRoot at
                    // once.
                    RemoveHammerTrail();
                    break;
                case ItemType.ItemTypeTool:
                    DorvinoGame.CurrentGame.Player.Inventory.UnequipTool(playerController.Entity);
                    ToolCellSelected(currentSelectedCell);
                    break;
                case ItemType.ItemTypeMagicItem:
                    DorvinoGame.CurrentGame.Player.Inventory.UnequipMagicItem(playerController.Entity);
                    MagicItemCellSelected(currentSelectedCell);
                    break;
                // Talismans are removed by item ID rather than by slot.
                case ItemType.ItemTypeTalisman:
                    DorvinoGame.CurrentGame.Player.Inventory.UnequipTalisman(currentSelectedCell.ItemID, playerController.Entity);
                    TalismanCellSelected(currentSelectedCell);
                    break;
            }
            
            // Refreshes equip markers in the current table and the three talisman icons; the gear
            // thumbnails are not redrawn here.
            GetCurrentTableController().UpdateCellsWithEquipState();
            UpdateCurrentEquipedTalismans();
        }

        /// <summary>
        /// Equips the selected item, hammers and tools by Weapon and magic items and talismans by
        /// ID, then re-runs the matching selection handler to flip the prompts. The confirm sound
        /// plays before the null check, so it plays even when nothing is selected.
        /// </summary>
        protected virtual void OnEquip(ControllerAwarePrompt sender)
        {
            DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuConfirm);
            var entity = playerController.Entity;
            if (null == currentSelectedCell)
            {
                return;
            }

            switch (currentSelectedCell.RepresentedItemType)
            {
                case ItemType.ItemTypeHammer:
                    if (null == currentSelectedCell)
                    {
                        return;
                    }

                    // Hammers and tools both go through EquipWeapon with no slot argument.
                    DorvinoGame.CurrentGame.Player.Inventory.EquipWeapon(entity, currentSelectedCell.Weapon);
                    HammerCellSelected(currentSelectedCell);
                    break;
                case ItemType.ItemTypeTool:
                    if (null == currentSelectedCell)
                    {
                        return;
                    }

                    DorvinoGame.CurrentGame.Player.Inventory.EquipWeapon(entity, currentSelectedCell.Weapon);
                    ToolCellSelected(currentSelectedCell);
                    break;
                case ItemType.ItemTypeMagicItem:
                    DorvinoGame.CurrentGame.Player.Inventory.EquipMagicItem(entity, currentSelectedCell.ItemID);
                    MagicItemCellSelected(currentSelectedCell);
                    break;
                case ItemType.ItemTypeTalisman:
                    DorvinoGame.CurrentGame.Player.Inventory.EquipTalisman(currentSelectedCell.ItemID, entity);
                    TalismanCellSelected(currentSelectedCell);
                    break;
            }
            
            // Only the table for the current mode refreshes its equip markers; in all-items mode
            // that is the tools table, the fallback of GetCurrentTableController.
            GetCurrentTableController().UpdateCellsWithEquipState();
        }

        /// <summary>
        /// Posts a persistent ItemDrop event for the selected item with a random drop direction and
        /// the index selected in the current navigation controller; an ID with no matching item
        /// posts nothing.
        /// </summary>
        public void OnDrop(ControllerAwarePrompt sender)
        {
            DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuConfirm);
            var item = Globals.Content.Items.GetById(currentSelectedCell.ItemID);
            if (null == item)
            {
                return;
            }

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemDrop, new ItemInventoryActionEventArgs
            {
                Item = item,
                EntityId = playerController.EntityId,
                ItemIndex = GetCurrentNavigationController().CurrentSelectedItemIndex(),
                RandomDropDirection = true,
            });
        }

        /// <summary>
        /// Detaching before Destroy takes the trail out of HammerHeadVFXRoot at once, because Unity
        /// only removes a destroyed object at the end of the frame. The Unity object check also
        /// treats an already destroyed trail as missing.
        /// </summary>
        private void RemoveHammerTrail()
        {
            if (!hammerHeadVFX)
            {
                return;
            }

            hammerHeadVFX.transform.parent = null;
            Destroy(hammerHeadVFX);
        }

        /// <summary>
        /// Rebuilds the trail: the old one is removed, then a fresh empty object gets one visual
        /// per forged enhancement that defines WeaponTrailUIVisuals. With no hammer equipped the
        /// method stops after the removal, so no trail is left.
        /// </summary>
        private void AddHammerTrail()
        {
            RemoveHammerTrail();
            
            var equippedHammer = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer;
            if (equippedHammer == null)
            {
                return;
            }

            hammerHeadVFX = new GameObject("hammer_head_vfx");
            foreach (var definitionId in equippedHammer.Data.ForgedEnhancements)
            {
                var enhancement = Globals.Content.Enhancements.GetById(definitionId);
                if (enhancement && enhancement.WeaponTrailUIVisuals != null)
                {
                    enhancement.WeaponTrailUIVisuals.Spawn(hammerHeadVFX.transform);
                }
            }
            // The parent setter keeps world position, so localPosition is zeroed afterwards to
            // place the trail exactly on the root.
            hammerHeadVFX.transform.parent = HammerHeadVFXRoot.transform;
            hammerHeadVFX.transform.localPosition = Vector2.zero;
        }

        /// <summary>
        /// Maps the mode to its navigation controller; any mode without a case, such as runes,
        /// falls back to the hammers controller.
        /// </summary>
        private UIInventoryNavigationController GetCurrentNavigationController()
        {
            switch (InventoryType)
            {
                case InventoryMode.InventoryModeAllItems:
                    return AllItemsNavigationController;
                case InventoryMode.InventoryModeHammers:
                    return HammersNavigationController;
                case InventoryMode.InventoryModeTools:
                    return ToolsNavigationController;
                case InventoryMode.InventoryModeMagicItems:
                    return MagicItemsNavigationController;
                case InventoryMode.InventoryModeTalismans:
                    return TalismansNavigationController;
                case InventoryMode.InventoryModeCrafting:
                    return CraftingNavigationController;
                default:
                    return HammersNavigationController;
            }
        }

        /// <summary>
        /// Maps the mode to its table; all-items and any other mode without a table fall back to
        /// the tools table.
        /// </summary>
        private InventoryTableViewManager GetCurrentTableController()
        {
            switch (InventoryType)
            {
                case InventoryMode.InventoryModeHammers:
                    return HammersTableManager;
                    
                case InventoryMode.InventoryModeTools:
                    return ToolsTableManager;
                    
                case InventoryMode.InventoryModeMagicItems:
                    return MagicItemTableManager;
                    
                case InventoryMode.InventoryModeTalismans:
                    return TalismansTableManager;
                    
                case InventoryMode.InventoryModeCrafting:
                    return CraftingItemTableManager;
                    
                default:
                    return ToolsTableManager;
            }
        }

        /// <summary>
        /// These set the mode directly and, unlike the cycling in ChangeTabToLeft and
        /// ChangeTabToRight, can select all-items, hammers, tools, magic items and crafting as
        /// well.
        /// </summary>
        public void AllItemsTabSelected()
        {
            InventoryType = InventoryMode.InventoryModeAllItems;
            UpdateUIState();
        }

        public void HammersTabSelected()
        {
            InventoryType = InventoryMode.InventoryModeHammers;
            UpdateUIState();
        }

        public void ToolsTabSelected()
        {
            InventoryType = InventoryMode.InventoryModeTools;
            UpdateUIState();
        }

        public void MagicItemsTabSelected()
        {
            InventoryType = InventoryMode.InventoryModeMagicItems;
            UpdateUIState();
        }

        public void TalismansTabSelected()
        {
            InventoryType = InventoryMode.InventoryModeTalismans;
            UpdateUIState();
        }

        public void CraftingTabSelected()
        {
            InventoryType = InventoryMode.InventoryModeCrafting;
            UpdateUIState();
        }

        /// <summary>
        /// Highlights the gear frame of the selected cell's type; with no selection every frame
        /// gets its default sprite.
        /// </summary>
        private void UpdateEquipmentFocus()
        {
            var isHammer = null != currentSelectedCell && currentSelectedCell.RepresentedItemType == ItemType.ItemTypeHammer;
            HammerFocus.sprite = (isHammer) ? HighlightedHammerFocus : DefaultHammerFocus;

            var isMagicItem = null != currentSelectedCell && currentSelectedCell.RepresentedItemType ==ItemType.ItemTypeMagicItem;
            MagicItemFocus.sprite = (isMagicItem) ? HighlightedMagicItemFocus : DefaultMagicItemFocus;

            var isTool = null != currentSelectedCell && currentSelectedCell.RepresentedItemType == ItemType.ItemTypeTool;
            ToolFocus.sprite = (isTool) ? HighlightedToolFocus : DefaultToolFocus;

            var isTalisman = null != currentSelectedCell && currentSelectedCell.RepresentedItemType == ItemType.ItemTypeTalisman;

            TalismanFocus_1.sprite = (isTalisman) ? HighlightedTalismanFocus : DefaultTalismanFocus;
            TalismanFocus_2.sprite = (isTalisman) ? HighlightedTalismanFocus : DefaultTalismanFocus;
            TalismanFocus_3.sprite = (isTalisman) ? HighlightedTalismanFocus : DefaultTalismanFocus;
        }

        /// <summary>
        /// Redraws everything tied to the mode: currency counts, tab sprites, which table is
        /// active, focus frames and equipped gear. All tabs are first reset to unselected so only
        /// the switch below marks one as selected.
        /// </summary>
        private void UpdateUIState()
        {
            CoinCount.text = DorvinoGame.CurrentGame.Player.NrOfCoins.ToString();
            BodyPartCount.text = DorvinoGame.CurrentGame.Player.NrOfBodyParts.ToString();

            AllItemsTab.sprite = UnselectedAllItemsTabSprite;
            HammersTab.sprite = UnselectedHammersTabSprite;
            ToolsTab.sprite = UnselectedToolsTabSprite;
            MagicItemsTab.sprite = UnselectedMagicItemsTabSprite;
            TalismansTab.sprite = UnselectedTalismansTabSprite;
            CraftingTab.sprite = UnselectedCraftingTabSprite;

            // At most one table is active; in all-items mode none of the five is.
            HammersTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeHammers);
            ToolsTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeTools);
            MagicItemTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeMagicItems);
            TalismansTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeTalismans);
            CraftingItemTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeCrafting);
            
            // Auto scrolling is turned off on every table, active or not, on each redraw.
            HammersTableManager.DisableAutoScolling();
            ToolsTableManager.DisableAutoScolling();
            MagicItemTableManager.DisableAutoScolling();
            TalismansTableManager.DisableAutoScolling();
            CraftingItemTableManager.DisableAutoScolling();
            
            switch (InventoryType)
            {
                case InventoryMode.InventoryModeAllItems:
                    AllItemsTab.sprite = SelectedAllItemsTabSprite;
                    break;
                case InventoryMode.InventoryModeHammers:
                    HammersTab.sprite = SelectedHammersTabSprite;
                    break;
                case InventoryMode.InventoryModeTools:
                    ToolsTab.sprite = SelectedToolsTabSprite;
                    break;
                case InventoryMode.InventoryModeMagicItems:
                    MagicItemsTab.sprite = SelectedMagicItemsTabSprite;
                    break;
                case InventoryMode.InventoryModeTalismans:
                    TalismansTab.sprite = SelectedTalismansTabSprite;
                    break;
                case InventoryMode.InventoryModeCrafting:
                    CraftingTab.sprite = SelectedCraftingTabSprite;
                    break;
            }

            UpdateEquipmentFocus();
            UpdateCurrentEquipedTalismans();
            UpdateCurrentGear();
            // Runs after the table activation above, so in every mode but all-items the refreshed
            // table is the visible one.
            GetCurrentTableController().UpdateCellsWithEquipState();
        }

        /// <summary>
        /// CheckInitialize is called before any setter on AvatarEquipment; the trail is rebuilt and
        /// the hammer made visible before the hammer, tool and magic item graphics are applied.
        /// </summary>
        private void UpdateAvatar()
        {
            AvatarEquipment.CheckInitialize();
            AddHammerTrail();
            AvatarEquipment.SetHammerVisibility(true);
            AvatarEquipment.SetHammerGraphics(DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer);
            AvatarEquipment.SetToolGraphics(DorvinoGame.CurrentGame.Player.Inventory.EquippedTool);
            // The magic item slot stores an ID, so the item is looked up before being passed to
            // the avatar.
            AvatarEquipment.SetMagicGraphics(Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem));
        }

        /// <summary>
        /// Starts with all three gear thumbnails hidden and enables only those whose slot holds
        /// something, so an emptied slot does not keep its old sprite visible.
        /// </summary>
        private void UpdateCurrentGear()
        {
            EquipedHammerThumbnail.enabled = false;
            EquipedToolThumbnail.enabled = false;
            EquipedMagicItemThumbnail.enabled = false;
            
            var equippedWeapon = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer;
            if (equippedWeapon != null)
            {
                EquipedHammerThumbnail.enabled = true;
                EquipedHammerThumbnail.sprite = equippedWeapon.UISprite;
            }

            var equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (equippedTool != null)
            {
                EquipedToolThumbnail.enabled = true;
                EquipedToolThumbnail.sprite = equippedTool.UISprite;
            }

            // A lookup that finds no item for the stored ID leaves the magic item thumbnail
            // hidden.
            var magicItemId = DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem;
            var magicItem = Globals.Content.Items.GetById(magicItemId);
            
            if (magicItem != null)
            {
                EquipedMagicItemThumbnail.enabled = true;
                EquipedMagicItemThumbnail.sprite = magicItem.UISprite;
            }
        }

        /// <summary>
        /// Each of the three talisman slots stores an item ID, with an empty string meaning the
        /// slot is empty; a filled slot shows that item's sprite and an empty one hides the icon.
        /// Slots 0, 1 and 2 map to FirstTalisman, SecondTalisman and ThirdTalisman.
        /// </summary>
        private void UpdateCurrentEquipedTalismans()
        {
            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans[0] != string.Empty)
            {
                var talisman_1 = Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans[0]);
                FirstTalisman.Foreground.enabled = true;
                FirstTalisman.Foreground.sprite = talisman_1.UISprite;
            }
            else
            {
                FirstTalisman.Foreground.enabled = false;
            }

            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans[1] != string.Empty)
            {
                var talisman_2 = Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans[1]);
                SecondTalisman.Foreground.enabled = true;
                SecondTalisman.Foreground.sprite = talisman_2.UISprite;
            }
            else
            {
                SecondTalisman.Foreground.enabled = false;
            }

            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans[2] != string.Empty)
            {
                var talisman_3 = Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans[2]);
                ThirdTalisman.Foreground.enabled = true;
                ThirdTalisman.Foreground.sprite = talisman_3.UISprite;
            }
            else
            {
                ThirdTalisman.Foreground.enabled = false;
            }
        }

        /// <summary>
        /// Fills the equipped panel with the equipped hammer and its enhancement and rune cells, or
        /// resets the panel when no hammer is equipped. Weapons get an empty description.
        /// </summary>
        private void SetCurrentEquipedHammerDescription()
        {
            var hammer = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer;
            if (hammer != null)
            {
                EquipedItemThumbnail.enabled = true;
                EquipedItemThumbnail.sprite = hammer.UISprite;
                EquipedItemNameText.text = hammer.DisplayName;
                EquipedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Hammer", false, 0);
                EquipedItemDescriptionText.text = string.Empty;

                EquippedItemEnhancementsContainer.gameObject.SetActive(true);
                UpdateWeaponEnhancementSlots(EquippedItemEnhancementsContainer.transform, hammer);
            }
            else
            {
                SetDefaulEquipedItemDescription();
            }
        }

        /// <summary>
        /// Same as SetCurrentEquipedHammerDescription, but for the equipped tool.
        /// </summary>
        private void SetCurrentEquipedToolDescription()
        {
            var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (tool != null)
            {
                EquipedItemThumbnail.enabled = true;
                EquipedItemThumbnail.sprite = tool.UISprite;
                EquipedItemNameText.text = tool.DisplayName;
                EquipedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Tool", false, 0);
                EquipedItemDescriptionText.text = string.Empty;

                EquippedItemEnhancementsContainer.gameObject.SetActive(true);
                UpdateWeaponEnhancementSlots(EquippedItemEnhancementsContainer.transform, tool);
            }
            else
            {
                SetDefaulEquipedItemDescription();
            }
        }

        /// <summary>
        /// Magic items have no enhancement slots, so the equipped panel's slot cells are cleared
        /// first, then the item's name, type and hint are shown.
        /// </summary>
        private void SetCurrentEquipedMagicItemDescription()
        {
            ClearEquipedWeaponEnhancementSlots();
            
            var magicItemId = DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem;
            var magicItem = Globals.Content.Items.GetById(magicItemId);
            
            if (magicItem != null)
            {
                EquipedItemThumbnail.enabled = true;
                EquipedItemThumbnail.sprite = magicItem.UISprite;
                EquipedItemNameText.text = magicItem.DisplayName;
                EquipedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.MagicItem", false, 0);
                EquipedItemDescriptionText.text = magicItem.DisplayHint;
            }
            else
            {
                SetDefaulEquipedItemDescription();
            }
        }

        /// <summary>
        /// Empties the equipped panel and hides its enhancement container, while EquipedText is
        /// switched on.
        /// </summary>
        private void SetDefaulEquipedItemDescription()
        {
            EquipedItemThumbnail.enabled = false;
            EquipedItemNameText.text = string.Empty;
            EquipedItemTypeText.text = string.Empty;
            EquipedItemDescriptionText.text = string.Empty;
            EquipedText.enabled = true;

            EquippedItemEnhancementsContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so destroying children while iterating the
        /// transform does not disturb the loop.
        /// </summary>
        private void ClearEquipedWeaponEnhancementSlots()
        {
            foreach (Transform t in EquippedItemEnhancementsContainer.transform)
            {
                Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// Same pattern for the slot cells of the selection panel.
        /// </summary>
        private void ClearSelectedWeaponEnhancementSlots()
        {
            foreach (Transform t in SelectedItemEnhancementsContainer.transform)
            {
                Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// Rebuilds the slot cells under container: existing cells are destroyed, then two rows of
        /// weapon.Definition.NumberOfSlots cells are added, the first for forged enhancements and
        /// the second for forged runes. A thumbnail is activated and given a sprite only when an
        /// item exists at that index. For example, with 3 slots, 1 enhancement and no runes, six
        /// cells are added and only the first gets a sprite.
        /// </summary>
        private void UpdateWeaponEnhancementSlots(Transform container, Weapon weapon)
        {
            foreach (Transform t in container.transform)
            {
                Destroy(t.gameObject);
            }

            for (var i = 0; i < weapon.Definition.NumberOfSlots; i++)
            {
                var newSlot = Instantiate(ItemEnhancementCell);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position.
                newSlot.transform.SetParent(container, false);
                var thumbnail = newSlot.transform.Find("thumbnail").GetComponent<Image>();

                if (i < weapon.Data.ForgedEnhancements.Count)
                {
                    var item = Globals.Content.Items.GetById(weapon.Data.ForgedEnhancements[i]);
                    if (null != item)
                    {
                        thumbnail.gameObject.SetActive(true);
                        thumbnail.sprite = item.UISprite;
                    }
                }
            }

            for (var i = 0; i < weapon.Definition.NumberOfSlots; i++)
            {
                var newSlot = Instantiate(ItemEnhancementCell);
                newSlot.transform.SetParent(container, false);
                var thumbnail = newSlot.transform.Find("thumbnail").GetComponent<Image>();

                if (i < weapon.Data.ForgedRunes.Count)
                {
                    var item = Globals.Content.Items.GetById(weapon.Data.ForgedRunes[i]);
                    if (null != item)
                    {
                        thumbnail.gameObject.SetActive(true);
                        thumbnail.sprite = item.UISprite;
                    }
                }
            }
        }

        /// <summary>
        /// Enhancement selections show only the item description: all action prompts are hidden and
        /// the equipped panel is reset.
        /// </summary>
        public override void EnhancementCellSelected(UINavigationElementInventoryItem cell)
        {
            currentSelectedCell = cell;
            ClearSelectedWeaponEnhancementSlots();

            EquipActionPrompt.gameObject.SetActive(false);
            UnequipActionPrompt.gameObject.SetActive(false);
            DetailsActionPrompt.gameObject.SetActive(false);
            FavouritesActionPrompt.gameObject.SetActive(false);
            
            UpdateItemDescription(cell.ItemID);
            UpdateEquipmentFocus();
            SetDefaulEquipedItemDescription();
        }

        /// <summary>
        /// Handled exactly like EnhancementCellSelected.
        /// </summary>
        public override void OreCellSelected(UINavigationElementInventoryItem cell)
        {
            currentSelectedCell = cell;
            ClearSelectedWeaponEnhancementSlots();

            EquipActionPrompt.gameObject.SetActive(false);
            UnequipActionPrompt.gameObject.SetActive(false);
            DetailsActionPrompt.gameObject.SetActive(false);
            FavouritesActionPrompt.gameObject.SetActive(false);
            
            UpdateItemDescription(cell.ItemID);
            UpdateEquipmentFocus();
            SetDefaulEquipedItemDescription();
        }

        /// <summary>
        /// Records the hammer, shows equip or unequip depending on whether its UniqueId matches the
        /// equipped hammer's, and always offers details and favourites.
        /// </summary>
        public override void HammerCellSelected(UINavigationElementInventoryItem cell)
        {
            currentSelectedCell = cell;
            CurrentSelectedWeapon = cell.Weapon;

            var equiped = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer != null && cell.Weapon.Data.UniqueId == DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.Data.UniqueId;
            var canBreakdown = currentSelectedCell.Weapon.Data.OreId != "ore_none";

            EquipActionPrompt.gameObject.SetActive(!equiped);
            UnequipActionPrompt.gameObject.SetActive(equiped);
            DetailsActionPrompt.gameObject.SetActive(true);
            FavouritesActionPrompt.gameObject.SetActive(true);
            
            UpdateWeaponDescription(cell.Weapon);
            UpdateEquipmentFocus();
            SetCurrentEquipedHammerDescription();
        }

        /// <summary>
        /// Tool counterpart of HammerCellSelected, compared against the equipped tool.
        /// </summary>
        public override void ToolCellSelected(UINavigationElementInventoryItem cell)
        {
            currentSelectedCell = cell;
            CurrentSelectedWeapon = cell.Weapon;

            var equiped = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool != null && cell.Weapon.Data.UniqueId == DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.Data.UniqueId;
            var canBreakdown = currentSelectedCell.Weapon.Data.OreId != "ore_none";

            EquipActionPrompt.gameObject.SetActive(!equiped);
            UnequipActionPrompt.gameObject.SetActive(equiped);
            DetailsActionPrompt.gameObject.SetActive(true);
            FavouritesActionPrompt.gameObject.SetActive(true);
            
            UpdateWeaponDescription(cell.Weapon);
            UpdateEquipmentFocus();
            SetCurrentEquipedToolDescription();
        }

        /// <summary>
        /// Magic items are matched by ID; equip and unequip are offered only when the item
        /// CanBeEquiped, details never, favourites always.
        /// </summary>
        public override void MagicItemCellSelected(UINavigationElementInventoryItem cell)
        {
            currentSelectedCell = cell;
            ClearSelectedWeaponEnhancementSlots();

            var equiped = cell.ItemID == DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem;
            var item = Globals.Content.Items.GetById(cell.ItemID);

            EquipActionPrompt.gameObject.SetActive(!equiped && item.CanBeEquiped);
            UnequipActionPrompt.gameObject.SetActive(equiped && item.CanBeEquiped);
            DetailsActionPrompt.gameObject.SetActive(false);
            FavouritesActionPrompt.gameObject.SetActive(true);
            
            UpdateItemDescription(cell.ItemID);
            UpdateEquipmentFocus();
            SetCurrentEquipedMagicItemDescription();
        }

        /// <summary>
        /// Equipped state comes from TalismanIsEquiped; as with magic items, equip and unequip
        /// depend on CanBeEquiped, while details and favourites are both hidden, matching
        /// OnFavourites, which returns early for talismans.
        /// </summary>
        public override void TalismanCellSelected(UINavigationElementInventoryItem cell)
        {
            currentSelectedCell = cell;
            ClearSelectedWeaponEnhancementSlots();

            var equiped = DorvinoGame.CurrentGame.Player.Inventory.TalismanIsEquiped(cell.ItemID);
            var item = Globals.Content.Items.GetById(cell.ItemID);

            EquipActionPrompt.gameObject.SetActive(!equiped && item.CanBeEquiped);
            UnequipActionPrompt.gameObject.SetActive(equiped && item.CanBeEquiped);
            DetailsActionPrompt.gameObject.SetActive(false);
            FavouritesActionPrompt.gameObject.SetActive(false);
            
            UpdateItemDescription(cell.ItemID);
            UpdateEquipmentFocus();
            SetDefaulEquipedItemDescription();
        }

        /// <summary>
        /// Clears the selection: with currentSelectedCell null, all prompts hidden and both panels
        /// emptied, the equip, unequip and favourites actions do nothing until a real cell is
        /// chosen.
        /// </summary>
        public override void PlaceholderCellSelected()
        {
            ClearSelectedWeaponEnhancementSlots();
            currentSelectedCell = null;

            EquipActionPrompt.gameObject.SetActive(false);
            UnequipActionPrompt.gameObject.SetActive(false);
            DetailsActionPrompt.gameObject.SetActive(false);
            FavouritesActionPrompt.gameObject.SetActive(false);

            ClearItemDescription();
            UpdateEquipmentFocus();
            SetDefaulEquipedItemDescription();
        }

        /// <summary>
        /// Rune selection is ignored here; the selection state and prompts keep whatever the
        /// previous cell set.
        /// </summary>
        public override void RuneCellSelected(UINavigationElementInventoryItem cell)
        {
            
        }

        /// <summary>
        /// Entry points that run the same actions without a prompt; they pass a null sender, which
        /// none of the handlers reads.
        /// </summary>
        public void OnFavouritesClicked()
        {
            OnFavourites(null);
        }

        public void OnDerailsClicked()
        {
            OnDetails(null);
        }

        public void OnEquipClicked()
        {
            OnEquip(null);
        }

        public void OnUnequipClicked()
        {
            OnUnequip(null);
        }

        /// <summary>
        /// Clicks on ore cells do nothing on this screen.
        /// </summary>
        public override void OreCellClicked(UINavigationElementInventoryItem cell, string oreID)
        {
            
        }

        /// <summary>
        /// Clicks on enhancement cells do nothing on this screen.
        /// </summary>
        public override void EnhancementCellClicked(UINavigationElementInventoryItem cell, string enhancementID)
        {
            
        }

        /// <summary>
        /// Toggles the hammer's equip state, but only when the clicked cell is already the current
        /// selection; a click on any other cell returns at once.
        /// </summary>
        public override void HammerCellClicked(UINavigationElementInventoryItem cell, Weapon hammer)
        {
            if (currentSelectedCell != cell)
            {
                return;
            }
            
            var equiped = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer != null && hammer.Data.UniqueId == DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.Data.UniqueId;
            if (equiped)
            {
                OnUnequip(null);
            }
            else
            {
                OnEquip(null);
            }
        }

        /// <summary>
        /// Tool version of HammerCellClicked, compared against the equipped tool.
        /// </summary>
        public override void ToolCellClicked(UINavigationElementInventoryItem cell, Weapon tool)
        {
            if (currentSelectedCell != cell)
            {
                return;
            }
            
            var equiped = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool != null && tool.Data.UniqueId == DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.Data.UniqueId;
            if (equiped)
            {
                OnUnequip(null);
            }
            else
            {
                OnEquip(null);
            }
        }

        /// <summary>
        /// Magic items are compared by ID against the equipped one; CanBeEquiped is not checked
        /// here, unlike in TalismanCellClicked.
        /// </summary>
        public override void MagicItemCellClicked(UINavigationElementInventoryItem cell, string magicItemID)
        {
            if (currentSelectedCell != cell)
            {
                return;
            }
            
            var equiped = magicItemID == DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem;
            if (equiped)
            {
                OnUnequip(null);
            }
            else
            {
                OnEquip(null);
            }
        }

        /// <summary>
        /// Unequips an equipped talisman regardless of CanBeEquiped, but equips one only when the
        /// item allows it.
        /// </summary>
        public override void TalismanCellClicked(UINavigationElementInventoryItem cell, string talismanID)
        {
            if (currentSelectedCell != cell)
            {
                return;
            }
            
            var equiped = DorvinoGame.CurrentGame.Player.Inventory.TalismanIsEquiped(talismanID);
            var item = Globals.Content.Items.GetById(cell.ItemID);
            if (equiped)
            {
                OnUnequip(null);
            }
            else
            {
                if (item.CanBeEquiped)
                {
                    OnEquip(null);
                }
            }
        }

        /// <summary>
        /// These delegate answers are constants: no ore, enhancement or rune is ever reported as in
        /// use for crafting, and every enhancement is reported as available.
        /// </summary>
        public override bool OreIsEquipedInCrafting(string oreID)
        {
            return false;
        }

        public override bool EnhancementIsEquipedInCrafting(string enhancementID)
        {
            return false;
        }

        public override bool EnhancementIsAvailableForWeapon(string enhancementID)
        {
            return true;
        }

        public override void MouseEntered(UINavigationElementInventoryItem cell)
        {
            
        }

        public override void MouseExit(UINavigationElementInventoryItem cell)
        {
            
        }

        /// <summary>
        /// Every item and weapon offered to a table is accepted.
        /// </summary>
        public override bool ShouldAddItem(Item itemToBeAdded)
        {
            return true;
        }

        public override bool ShouldAddWeapon(Weapon itemToBeAdded)
        {
            return true;
        }

        public override bool RuneIsEquipedInCrafting(string runeID)
        {
            return false;
        }

        /// <summary>
        /// Empties the selection panel and hides its value, description and SelectedText.
        /// </summary>
        private void ClearItemDescription()
        {
            SelectedItemThumbnail.enabled = false;
            SelectedItemNameText.text = string.Empty;
            SelectedItemValueText.text = string.Empty;
            SelectedItemValue.gameObject.SetActive(false);
            SelectedItemTypeText.text = string.Empty;
            SelectedItemDescriptionText.text = string.Empty;
            SelectedItemDescriptionText.gameObject.SetActive(false);
            SelectedText.enabled = false;
        }

        /// <summary>
        /// Weapons show no value or description; the type label is the hammer text for a primary
        /// weapon and the tool text otherwise, and the slot cells are rebuilt in the selection
        /// panel.
        /// </summary>
        private void UpdateWeaponDescription(Weapon weapon)
        {
            SelectedItemThumbnail.enabled = true;
            SelectedItemThumbnail.sprite = weapon.UISprite;
            SelectedItemNameText.text = weapon.DisplayName;
            SelectedItemDescriptionText.gameObject.SetActive(false);
            SelectedText.enabled = true;
            SelectedItemValue.gameObject.SetActive(false);

            if (weapon.Definition.WeaponType == scriptableobjects.crafting.WeaponType.Primary)
            {
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Hammer", false, 0);
            }
            else
            {
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Tool", false, 0);
            }

            UpdateWeaponEnhancementSlots(SelectedItemEnhancementsContainer.transform, weapon);
        }

        /// <summary>
        /// Fills the selection panel for a non-weapon item and shows its sell price. The price is
        /// MonetaryValue times the player's SellPriceMultiplier, rounded up: a value of 10 with
        /// multiplier 1.25 gives 12.5, shown as 13.
        /// </summary>
        private void UpdateItemDescription(string ItemID)
        {
            var item = Globals.Content.Items.GetById(ItemID);
            SelectedItemThumbnail.enabled = true;
            SelectedItemThumbnail.sprite = item.UISprite;
            SelectedItemNameText.text = item.DisplayName;
            SelectedItemDescriptionText.text = item.DisplayHint;
            SelectedItemDescriptionText.gameObject.SetActive(true);
            SelectedText.enabled = true;
            var multiplier = stats == null ? 1f : stats[Stat.SellPriceMultiplier];
            var price = Mathf.CeilToInt(item.MonetaryValue * multiplier);
            SelectedItemValueText.text = price.ToString();
            SelectedItemValue.gameObject.SetActive(true);

            // Item types other than these four leave the type text as it was.
            switch (item.Type)
            {
                case Item.ItemType.Enhancement:
                    SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Enhancement", false, 0);
                    break;
                    
                case Item.ItemType.Magic:
                    SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.MagicItem", false, 0);
                    break;
                    
                case Item.ItemType.Ore:
                    SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Ore", false, 0);
                    break;
                    
                case Item.ItemType.Talisman:
                    SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Talisman", false, 0);
                    break;
            }

            // Non-weapon items have no slots, so any cells left from a weapon selection are
            // removed.
            ClearSelectedWeaponEnhancementSlots();
        }

        /// <summary>
        /// Undoes ShowDetailsScreen; ResetMenu also calls it to start from an unlocked state.
        /// </summary>
        public void HideDetailsScreen()
        {
            CharScreenManager.ScreenCanBeClosedByUser = true;
            CharScreenManager.EnableTabNavigation(true);
            this.WeaponDetailsMenuManager.gameObject.SetActive(false);
            SetActiveStateForPrompts(true);
            SetActiveStateForNavigationControllers(true);
        }

        /// <summary>
        /// Locks the character screen and its tab navigation, resets the details menu with this as
        /// delegate, the current weapon and the player, then disables prompts and the current
        /// mode's navigation controller.
        /// </summary>
        public void ShowDetailsScreen()
        {
            CharScreenManager.ScreenCanBeClosedByUser = false;
            CharScreenManager.EnableTabNavigation(false);
            this.WeaponDetailsMenuManager.ResetMenu(this, CurrentSelectedWeapon, playerController);
            this.WeaponDetailsMenuManager.gameObject.SetActive(true);
            SetActiveStateForPrompts(false);
            SetActiveStateForNavigationControllers(false);
        }

        /// <summary>
        /// Toggles the components' enabled flag rather than their GameObjects, so the shown or
        /// hidden state chosen by the selection handlers survives a lock and unlock.
        /// </summary>
        private void SetActiveStateForPrompts(bool isActive)
        {
            InventoryLeftTabPrompt.enabled = isActive;
            InventoryRightTabPrompt.enabled = isActive;
            EquipActionPrompt.enabled = isActive;
            UnequipActionPrompt.enabled = isActive;
            DetailsActionPrompt.enabled = isActive;
            CloseActionPrompt.enabled = isActive;
            FavouritesActionPrompt.enabled = isActive;
        }

        /// <summary>
        /// Only the current mode's controller is touched, so the mode must not change between
        /// disabling and re-enabling or the earlier controller stays disabled. Modes without a case
        /// change nothing.
        /// </summary>
        private void SetActiveStateForNavigationControllers(bool isActive)
        {
            switch (InventoryType)
            {
                case InventoryMode.InventoryModeAllItems:
                    AllItemsNavigationController.enabled = isActive;
                    break;
                case InventoryMode.InventoryModeHammers:
                    HammersNavigationController.enabled = isActive;
                    break;
                case InventoryMode.InventoryModeTools:
                    ToolsNavigationController.enabled = isActive;
                    break;
                case InventoryMode.InventoryModeMagicItems:
                    MagicItemsNavigationController.enabled = isActive;
                    break;
                case InventoryMode.InventoryModeTalismans:
                    TalismansNavigationController.enabled = isActive;
                    break;
                case InventoryMode.InventoryModeCrafting:
                    CraftingNavigationController.enabled = isActive;
                    break;
            }
        }

        /// <summary>
        /// Clicks on rune cells do nothing on this screen.
        /// </summary>
        public override void RuneCellClicked(UINavigationElementInventoryItem cell, string runeID)
        {
            
        }

        /// <summary>
        /// Undoes the locks set in OnFavourites and re-enables prompts and the current navigation
        /// controller.
        /// </summary>
        public void FavouritsMenuClosed()
        {
            CharScreenManager.ScreenCanBeClosedByUser = true;
            CharScreenManager.FavMenuIsOnScreen = false;
            
            SetActiveStateForPrompts(true);
            SetActiveStateForNavigationControllers(true);
        }
    }
}
