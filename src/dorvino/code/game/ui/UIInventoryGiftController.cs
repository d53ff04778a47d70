/*
 * Drives the inventory screen used to gift or sell items to another entity. A GiftProcessStarted
 * event, polled every frame in Update, binds the screen to the player and recipient named in the
 * event, resets the four item tables, picks the visible tabs from the requested mode and opens the
 * canvas. Selecting a cell fills the detail panel and shows either the Gift prompt or the Sell and
 * Buy Back prompts, depending on the screen type. The gift action queues the selected item for the
 * recipient and starts the trade stack animation. InventoryChanged events only set a flag, and the
 * tables are rebuilt on the next refresh. Closing restores the post-processing state cached on
 * open and posts cancel and hide events.
 */
using System;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.enums;
using dorvino.code.game.items;
using dorvino.code.game.behaviours;
using dorvino.code.game.user_data;
using System.Text;
using TMPro;


    namespace dorvino.code.game.UI
    {
        /// <summary>
        /// Serves as the InventoryDelegate for all four table managers, since each ResetMenu call
        /// passes this instance; the overrides below are the selection, click, filter and hover
        /// hooks those tables are given.
        /// </summary>
        public class UIInventoryGiftController : InventoryDelegate
        {
            public Canvas Canvas;
            [Header("Table Managers")]
            public InventoryTableViewManager AllItemsTableManager;
            public InventoryTableViewManager MagicItemsTableManager;
            public InventoryTableViewManager TalismanTableManager;
            public InventoryTableViewManager CraftingTableManager;
            
            [Header("Tabs")]
            public Image AllItemsTab;
            public Image MagicItemsTab;
            public Image TalismansTab;
            public Image CraftingTab;
            
            [Header("Actions Prompts")]
            public ControllerAwarePrompt InventoryClosePrompt;
            public ControllerAwarePrompt GiftPrompt;
            public ControllerAwarePrompt BuyBackPrompt;
            public ControllerAwarePrompt SellPrompt;

            [Header("Nav Prompts")]
            public ControllerAwarePrompt InventoryLeftTabPrompt;
            public ControllerAwarePrompt InventoryRightTabPrompt;

            [Header("Tab Selection Indicators")]
            public Sprite SelectedAllItemsTabSprite;
            public Sprite UnselectedAllItemsTabSprite;
            public Sprite UnselectedMagicItemsTabSprite;
            public Sprite SelectedMagicItemsTabSprite;
            public Sprite SelectedTalismansTabSprite;
            public Sprite UnselectedTalismansTabSprite;
            public Sprite SelectedCraftingTabSprite;
            public Sprite UnselectedCraftingTabSprite;

            [Header("Current selection")]
            public Image SmallItemThumbnail;
            public GameObject CoinDisplay;
            public TextMeshProUGUI SelectedItemNameText;
            public TextMeshProUGUI SelectedItemValueText;
            public TextMeshProUGUI SelectedItemTypeText;
            public TextMeshProUGUI SelectedItemDescriptionText;
            
            [Header("UI Elements")]
            public TextMeshProUGUI ScreenTitle;
            
            [Header("Coin Count")]
            public TextMeshProUGUI CoinCount;

            /// <summary>
            /// Recipient entity ID from the GiftProcessStarted event, passed to AddGiftItemToQueue
            /// on every gift.
            /// </summary>
            private int GiftTargetId;

            private PlayerController playerController;
            /// <summary>
            /// Key under which this controller processes its persistent events in Update.
            /// </summary>
            private const string UniqueName = "inventory_gift_controller";
            /// <summary>
            /// Set on open from the event; it decides the title, which action prompts show, and
            /// whether a gift closes the screen.
            /// </summary>
            private TradeScreenType screenType;
            /// <summary>
            /// Dirty flag set by InventoryChanged and cleared by RefreshDataIfNeeded when it
            /// rebuilds the tables.
            /// </summary>
            private bool inventoryChanged;
            /// <summary>
            /// Holds what TransitionTo returned on open; ExecuteCloseScreen transitions back to it.
            /// </summary>
            private PostProcType cachedPostProcEffects;
            /// <summary>
            /// Item ID of the selected cell, cleared by PlaceholderCellSelected; OnGift gifts this
            /// item and MouseExit restores its details.
            /// </summary>
            private string CurrentSelectionID = string.Empty;
            private DorvinoBusSystem.FrameEventCallback OnGiftProcessStarted_cb;
            private DorvinoBusSystem.FrameEventCallback OnInventoryChanged_cb;
            private CharacterStats stats;
            /// <summary>
            /// Compared by reference in the click handlers, so only the cell that is already
            /// selected can be gifted by a click.
            /// </summary>
            private UINavigationElementInventoryItem currentSelectedCell;
            /// <summary>
            /// Mode of the visible tab; the event's mode replaces this default on open, and tab
            /// cycling casts it to and from int.
            /// </summary>
            private InventoryMode InventoryType = InventoryMode.InventoryModeAllGiftItems;

            private void Start()
            {
                // Caching the method groups as delegates once means Update passes the same
                // instances each frame instead of creating new ones.
                OnGiftProcessStarted_cb = OnGiftProcessStarted;
                OnInventoryChanged_cb = OnInventoryChanged;
                // Sell and Gift both route to OnGift; the two only differ in which prompt is shown
                // for the screen type.
                SellPrompt.OnUserAction += OnGift;
                GiftPrompt.OnUserAction += OnGift;
                InventoryClosePrompt.OnUserAction += OnClose;
                BuyBackPrompt.OnUserAction += OnBuyBack;
                InventoryLeftTabPrompt.OnUserAction += ChangeTabToLeft;
                InventoryRightTabPrompt.OnUserAction += ChangeTabToRight;
            }

            /// <summary>
            /// Removes exactly the six subscriptions made in Start.
            /// </summary>
            private void Destroy()
            {
                InventoryLeftTabPrompt.OnUserAction -= ChangeTabToLeft;
                InventoryRightTabPrompt.OnUserAction -= ChangeTabToRight;
                SellPrompt.OnUserAction -= OnGift;
                GiftPrompt.OnUserAction -= OnGift;
                InventoryClosePrompt.OnUserAction -= OnClose;
                BuyBackPrompt.OnUserAction -= OnBuyBack;
            }

            private void Update()
            {
                // Events are polled every frame rather than subscribed, so the handlers run from
                // inside Update on this object.
                DorvinoBusSystem events = Globals.Instance.Events;
                events.ProcessPersistentEvents(DorvinoEvents.GiftProcessStarted, UniqueName,
                    OnGiftProcessStarted_cb);
                events.ProcessPersistentEvents(DorvinoEvents.InventoryChanged, UniqueName,
                    OnInventoryChanged_cb);
            }
            
            private void OnInventoryChanged(DorvinoEventArgs eventArgs)
            {
                // Only marks the tables stale; several changes before the next refresh still cost
                // a single rebuild.
                inventoryChanged = true;
            }
            
            private void OnGiftProcessStarted(DorvinoEventArgs eventArgs)
            {
                GiftProcessStartedEventArgs e = eventArgs as GiftProcessStartedEventArgs;

                DorvinoEventsHelper.PostUISoundEvent(UISfx.RadialWheelOpen);

                // Switches to regular post-processing while the screen is open; the returned value
                // is kept for restoring on close.
                cachedPostProcEffects = Globals.Instance.PostProcEffects.TransitionTo(PostProcType.Regular);

                // stats may come back null, in which case prices are shown with a multiplier of 1.
                playerController = e.Player.GetComponent<PlayerController>();
                stats = e.Player.GetComponent<CharacterStats>();
                
                
                // Binds every prompt and navigation controller to this player before any table is
                // shown.
                UpdatePrompts(playerController);

                GiftTargetId = e.RecipientId;

                // Each table is rebuilt for the new player with this controller as its delegate.
                AllItemsTableManager.ResetMenu(playerController, this);
                MagicItemsTableManager.ResetMenu(playerController, this);
                TalismanTableManager.ResetMenu(playerController, this);
                CraftingTableManager.ResetMenu(playerController, this);

                Canvas.gameObject.SetActive(true);

                // The event's mode decides both which tabs remain visible and whether the
                // tab-switch prompts appear; only the all-gift-items mode keeps all four tabs.
                InventoryType = e.InventoryMode;
                RemoveUnusedTabs(InventoryType);
                DisableNavigationIfNoTabsAvailable(InventoryType);
                
                screenType = e.ScreenType;
                UpdateForTradeMode();

                // Forcing the refresh rebuilds the tables regardless of the flag and clears any
                // flag left over from before opening.
                RefreshDataIfNeeded(true);
                // Marks the active tab, shows only its table and re-selects that table's current
                // element.
                UpdateUIState();
            }

            private void UpdatePrompts(PlayerController playerController)
            {
                InventoryClosePrompt.SetPlayerController(playerController);
                SellPrompt.SetPlayerController(playerController);
                GiftPrompt.SetPlayerController(playerController);
                BuyBackPrompt.SetPlayerController(playerController);
                InventoryLeftTabPrompt.SetPlayerController(playerController);
                InventoryRightTabPrompt.SetPlayerController(playerController);

                // Passing true includes inactive children, so prompts that are currently hidden,
                // such as Sell or Buy Back, are also bound to the player.
                var prompts = GetComponentsInChildren<ControllerAwarePrompt>(true);

                if (prompts == null)
                {
                    return;
                }

                foreach (var controllerAwarePrompt in prompts)
                {
                    controllerAwarePrompt.SetPlayerController(playerController);
                }
                
                UpdateNavigationControllers(playerController);
            }
            
            protected void UpdateNavigationControllers(PlayerController controller)
            {
                // The same includeInactive lookup, applied to navigation controllers so that input
                // is read from the new player.
                var navigationController = GetComponentsInChildren<UINavigationController>(true);
                if (navigationController == null)
                {
                    return;
                }

                foreach (var nav in navigationController)
                {
                    nav.UpdatePlayerController(controller);
                }
            }

            private void ExecuteCloseScreen()
            {
                // Plays the same sound that OnGiftProcessStarted plays when opening.
                DorvinoEventsHelper.PostUISoundEvent(UISfx.RadialWheelOpen);

                // Restores whatever post-processing state was cached when the screen opened.
                Globals.Instance.PostProcEffects.TransitionTo(cachedPostProcEffects);

                Canvas.gameObject.SetActive(false);
            }

            private void OnClose(ControllerAwarePrompt sender)
            {
                ExecuteCloseScreen();

                // Every close posts GiftProcessCanceled flagged as user-canceled, whatever the
                // screen type.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.GiftProcessCanceled,
                    new GiftProcessClosedEventArgs
                    {
                        CanceledByUser = true,
                    });

                // In the trade screen, closing posts only the cancel event and not HideGiftUI.
                if (screenType != TradeScreenType.InventoryScreenTypeTrade)
                {
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideGiftUI, null);
                }
            }

            protected virtual void OnBuyBack(ControllerAwarePrompt sender)
            {
                // Buy back is handed entirely to the trade animation stack, which returns the
                // items sold so far.
                Globals.Instance.TradeAnimationsStackController.ReturnSoldItems();
            }

            protected virtual void OnGift(ControllerAwarePrompt sender)
            {
                // If no item matches the current selection ID, nothing is queued and no event is
                // posted.
                Item selectedItem = Globals.Content.Items.GetById(CurrentSelectionID);

                if (selectedItem == null) return;

                // Queues a transfer from the player to the recipient; the StartTradeStackAnimation
                // event posted next plays it.
                Globals.Instance.GameActions.AddGiftItemToQueue(playerController.EntityId, CurrentSelectionID, GiftTargetId);
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation, null);

                // Gift screens stay open after a gift so more items can be given; only the trade
                // screen closes and posts HideGiftUI here.
                if (screenType != TradeScreenType.InventoryScreenTypeTrade)
                {
                    return;
                }
                
                ExecuteCloseScreen();
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideGiftUI, null);
            }

            /// <summary>
            /// Parameterless entry points that pass a null sender; the handlers shown here never
            /// read sender.
            /// </summary>
            public void OnBuyBackClicked()
            {
                OnBuyBack(null);
            }

            public void OnGiftClicked()
            {
                OnGift(null);
            }

            public void OnCloseClicked()
            {
                OnClose(null);
            }

            public override void HammerCellSelected(UINavigationElementInventoryItem cell)
            {
                //nothing
            }

            /// <summary>
            /// Each handler records the cell and its ID, sets the type label, and fills the name,
            /// sprite, hint and price from the item.
            /// </summary>
            public override void OreCellSelected(UINavigationElementInventoryItem cell)
            {
                currentSelectedCell = cell;
                CurrentSelectionID = cell.ItemID;
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Ore");
                UpdateCurentItemDescription(cell.ItemID);
                // For a given screen type exactly one of two sets is visible: Gift in gift
                // screens, or Sell and Buy Back in the trade screen.
                GiftPrompt.gameObject.SetActive(screenType != TradeScreenType.InventoryScreenTypeTrade);
                SellPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
                BuyBackPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
            }

            public override void ToolCellSelected(UINavigationElementInventoryItem cell)
            {
                //nothing
            }

            public override void MagicItemCellSelected(UINavigationElementInventoryItem cell)
            {
                currentSelectedCell = cell;
                CurrentSelectionID = cell.ItemID;
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.MagicItem");
                UpdateCurentItemDescription(cell.ItemID);
                GiftPrompt.gameObject.SetActive(screenType != TradeScreenType.InventoryScreenTypeTrade);
                SellPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
                BuyBackPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
            }

            public override void TalismanCellSelected(UINavigationElementInventoryItem cell)
            {
                currentSelectedCell = cell;
                CurrentSelectionID = cell.ItemID;
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Talisman");
                UpdateCurentItemDescription(cell.ItemID);
                GiftPrompt.gameObject.SetActive(screenType != TradeScreenType.InventoryScreenTypeTrade);
                SellPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
                BuyBackPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
            }

            /// <summary>
            /// An empty slot clears the selection and details, so OnGift finds no item and does
            /// nothing.
            /// </summary>
            public override void PlaceholderCellSelected()
            {
                currentSelectedCell = null;
                SmallItemThumbnail.enabled = false;
                SelectedItemNameText.text = string.Empty;
                SelectedItemDescriptionText.text = string.Empty;
                SelectedItemTypeText.text = string.Empty;
                CurrentSelectionID = string.Empty;
                GiftPrompt.gameObject.SetActive(false);
                SellPrompt.gameObject.SetActive(false);
                CoinDisplay.SetActive(false);
                // The price reads 0 while the coin icon is hidden.
                SelectedItemValueText.text = "0";
            }

            public override void EnhancementCellSelected(UINavigationElementInventoryItem cell)
            {
                currentSelectedCell = cell;
                CurrentSelectionID = cell.ItemID;
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Enhancement");
                UpdateCurentItemDescription(cell.ItemID);
                GiftPrompt.gameObject.SetActive(screenType != TradeScreenType.InventoryScreenTypeTrade);
                SellPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
                BuyBackPrompt.gameObject.SetActive(screenType == TradeScreenType.InventoryScreenTypeTrade);
            }

            /// <summary>
            /// A click on a cell other than the current selection is ignored; a click on the
            /// selected cell gifts it.
            /// </summary>
            public override void OreCellClicked(UINavigationElementInventoryItem cell, string oreID)
            {
                if(currentSelectedCell != cell) return;

                OnGift(null);
            }
            
            public override void EnhancementCellClicked(UINavigationElementInventoryItem cell, string enhancementID)
            {
                if(currentSelectedCell != cell) return;
                
                OnGift(null);
            }

            public override void HammerCellClicked(UINavigationElementInventoryItem cell, Weapon hammer)
            {
                //nothing
            }

            public override void ToolCellClicked(UINavigationElementInventoryItem cell, Weapon tool)
            {
                //nothing
            }

            public override void MagicItemCellClicked(UINavigationElementInventoryItem cell, string magicItemID)
            {
                if(currentSelectedCell != cell) return;
                
                OnGift(null);
            }
            
            public override void TalismanCellClicked(UINavigationElementInventoryItem cell, string talismanID)
            {
                if(currentSelectedCell != cell) return;
                
                OnGift(null);
            }

            public override void RuneCellSelected(UINavigationElementInventoryItem cell)
            {
                //nothing
            }

            public override void RuneCellClicked(UINavigationElementInventoryItem cell, string runeID)
            {
                //nothing
            }

            /// <summary>
            /// Nothing counts as equipped in crafting on this screen, so no item is marked or held
            /// back for that reason.
            /// </summary>
            public override bool OreIsEquipedInCrafting(string oreID)
            {
                return false;
            }

            public override bool EnhancementIsEquipedInCrafting(string enhancementID)
            {
                return false;
            }

            public override bool RuneIsEquipedInCrafting(string runeID)
            {
                return false;
            }

            /// <summary>
            /// Items tagged quest_item are kept out of every table, so they can never be gifted or
            /// sold here; weapons are always allowed.
            /// </summary>
            public override bool ShouldAddItem(Item itemToBeAdded)
            {
                return !itemToBeAdded.Tags.HasTag("quest_item");
            }

            public override bool ShouldAddWeapon(Weapon itemToBeAdded)
            {
                return true;
            }

            public void ChangeTabToLeft(ControllerAwarePrompt sender)
            {
                // Treats the enum's values as running from 0 to count - 1 with no gaps, because
                // the index is stepped and cast back.
                int modes = Enum.GetNames(typeof(InventoryMode)).Length;
                int index = (int)InventoryType;
                index--;
                
                // Wraps below zero to the last value; for example, index 0 becomes -1 and then
                // modes - 1.
                index = index >= 0 ? index : modes - 1;
                
                // The tab cycle only stops on the magic items, crafting, talismans and all gift
                // items tabs; every other value is skipped, with a wrap at both ends.
                while (index != (int)InventoryMode.InventoryModeMagicItems
                       && index != (int)InventoryMode.InventoryModeCrafting
                       && index != (int)InventoryMode.InventoryModeTalismans
                       && index != (int)InventoryMode.InventoryModeAllGiftItems)
                {
                    index--;
                    index = index >= 0 ? index : modes - 1;
                }
                
                // The tables are rebuilt only if the inventory changed, and then the new tab is
                // shown.
                InventoryType = (InventoryMode)index;
                RefreshDataIfNeeded();
                UpdateUIState();
            }

            public void ChangeTabToRight(ControllerAwarePrompt sender)
            {
                int modes = Enum.GetNames(typeof(InventoryMode)).Length;
                int index = (int)InventoryType;
                index++;
                
                // Wraps past the last value back to 0, and the loop below skips values in the same
                // way as the left cycle.
                index = index >= modes ? 0 : index;
                
                while (index != (int)InventoryMode.InventoryModeMagicItems
                       && index != (int)InventoryMode.InventoryModeCrafting
                       && index != (int)InventoryMode.InventoryModeTalismans
                       && index != (int)InventoryMode.InventoryModeAllGiftItems)
                {
                    index++;
                    index = index >= modes ? 0 : index;
                }
                
                InventoryType = (InventoryMode)index;
                RefreshDataIfNeeded();
                UpdateUIState();
            }
            
            /// <summary>
            /// Resets all four tab sprites to unselected, then shows only the table that matches
            /// the mode.
            /// </summary>
            private void UpdateUIState()
            {
                //disabling all tabs sprites
                MagicItemsTab.sprite = UnselectedMagicItemsTabSprite;
                TalismansTab.sprite = UnselectedTalismansTabSprite;
                AllItemsTab.sprite = UnselectedAllItemsTabSprite;
                CraftingTab.sprite = UnselectedCraftingTabSprite;
                
                //hiding all groups
                AllItemsTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeAllGiftItems);
                MagicItemsTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeMagicItems);
                TalismanTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeTalismans);
                CraftingTableManager.gameObject.SetActive(InventoryType == InventoryMode.InventoryModeCrafting);
                
                // Auto-scrolling is turned off on all four tables each time the tab state is
                // redrawn.
                AllItemsTableManager.DisableAutoScolling();
                MagicItemsTableManager.DisableAutoScolling();
                TalismanTableManager.DisableAutoScolling();
                CraftingTableManager.DisableAutoScolling();

                // A mode outside these four leaves every tab unselected and every table hidden.
                switch (InventoryType)
                {
                    case InventoryMode.InventoryModeAllGiftItems:
                        AllItemsTab.sprite = SelectedAllItemsTabSprite;
                        // Re-selects the current element of the table just shown, so that tab's
                        // selection applies again.
                        AllItemsTableManager.ItemsNavigationController.GetCurrentElement().Selected();
                        break;
                    case InventoryMode.InventoryModeMagicItems:
                        MagicItemsTab.sprite = SelectedMagicItemsTabSprite;
                        MagicItemsTableManager.ItemsNavigationController.GetCurrentElement().Selected();
                        break;
                    case InventoryMode.InventoryModeTalismans:
                        TalismansTab.sprite = SelectedTalismansTabSprite;
                        TalismanTableManager.ItemsNavigationController.GetCurrentElement().Selected();
                        break;
                    case InventoryMode.InventoryModeCrafting:
                        CraftingTab.sprite = SelectedCraftingTabSprite;
                        CraftingTableManager.ItemsNavigationController.GetCurrentElement().Selected();
                        break;
                }
                
                // The coin total is read from the current game's player on each redraw, not from
                // the event's player.
                CoinCount.text = DorvinoGame.CurrentGame.Player.NrOfCoins.ToString();
                // Runs after the tab redraw and rebuilds the tables only if an InventoryChanged
                // event arrived in the meantime.
                RefreshDataIfNeeded();
            }

            private void UpdateCurentItemDescription(string itemID)
            {
                // An unknown ID returns early and leaves the previous details on screen.
                Item item = Globals.Content.Items.GetById(itemID);

                if (item == null)
                {
                    return;
                }
                
                SmallItemThumbnail.enabled = true;
                SmallItemThumbnail.sprite = item.UISprite;
                SelectedItemNameText.text = item.DisplayName;
                SelectedItemDescriptionText.text = item.DisplayHint;
                CoinDisplay.SetActive(true);
                // Shown price is the item value times the sell multiplier, rounded up; for
                // example, a value of 10 with a multiplier of 0.35 gives 3.5, shown as 4.
                float multiplier = stats == null ? 1.0f : stats[Stat.SellPriceMultiplier];
                int value = Mathf.CeilToInt(item.MonetaryValue * multiplier);
                SelectedItemValueText.text = value.ToString();

            }
            
            /// <summary>
            /// Direct tab choices used by pointer input; unlike the prompt cycle they can pick any
            /// of the four modes.
            /// </summary>
            public void AllItemsTabSelected()
            {
                InventoryType = InventoryMode.InventoryModeAllGiftItems;
                RefreshDataIfNeeded();
                UpdateUIState();
            }

            public void TalismansTabSelected()
            {
                InventoryType = InventoryMode.InventoryModeTalismans;
                RefreshDataIfNeeded();
                UpdateUIState();
            }

            public void MagicItemsTabSelected()
            {
                InventoryType = InventoryMode.InventoryModeMagicItems;
                RefreshDataIfNeeded();
                UpdateUIState();
            }

            public void CraftingTabSelected()
            {
                InventoryType = InventoryMode.InventoryModeCrafting;
                RefreshDataIfNeeded();
                UpdateUIState();
            }
            
            public override bool EnhancementIsAvailableForWeapon(string enhancementID)
            {
                return true;
            }

            private void UpdateForTradeMode()
            {
                // Both gift screen types are titled Give and the trade screen Sell; any other type
                // keeps the previous title.
                switch (screenType)
                {
                    case TradeScreenType.InventoryScreenTypeMultipleGift:
                    case TradeScreenType.InventoryScreenTypeSingleGift:
                        ScreenTitle.text = LocalizedStrings.GetString("GiveMenu.Give");
                        break;
                    
                    case TradeScreenType.InventoryScreenTypeTrade:
                        ScreenTitle.text = LocalizedStrings.GetString("GiveMenu.Sell");
                        break;
                }
            }

            /// <summary>
            /// Rebuilds all four tables, not only the visible one, whenever the flag is set or a
            /// refresh is forced.
            /// </summary>
            private void RefreshDataIfNeeded(bool forceRefresh = false)
            {
                if (inventoryChanged || forceRefresh)
                {
                    inventoryChanged = false;
                    AllItemsTableManager.ResetMenu(playerController, this);
                    MagicItemsTableManager.ResetMenu(playerController, this);
                    TalismanTableManager.ResetMenu(playerController, this);
                    CraftingTableManager.ResetMenu(playerController, this);
                }
            }

            /// <summary>
            /// Hover previews a cell's details without changing CurrentSelectionID, so the gift
            /// action still targets the selected cell.
            /// </summary>
            public override void MouseEntered(UINavigationElementInventoryItem cell)
            {
                UpdateCurentItemDescription(cell.ItemID);
                UpdateSelectedItemType(cell.ItemID);
            }

            /// <summary>
            /// Leaving a cell puts back the details of the selected item.
            /// </summary>
            public override void MouseExit(UINavigationElementInventoryItem cell)
            {
                UpdateCurentItemDescription(CurrentSelectionID);
                UpdateSelectedItemType(CurrentSelectionID);
            }
            
            private void UpdateSelectedItemType(string id)
            {
                // A null or empty ID is ignored, and item types other than these four leave the
                // label unchanged.
                if(id == null || id == string.Empty) return;
                Item item = Globals.Content.Items.GetById(id);
                
                switch (item.Type)
                {
                    case Item.ItemType.Magic:
                        SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.MagicItem");
                        break;
                    case Item.ItemType.Enhancement:
                        SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Enhancement");
                        break;
                    case Item.ItemType.Ore:
                        SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Ore");
                        break;
                    case Item.ItemType.Talisman:
                        SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Talisman");
                        break;
                }
            }

            private void DisableNavigationIfNoTabsAvailable(InventoryMode inventoryMode)
            {
                // The tab-switch prompts appear only in all-gift-items mode, the only mode in
                // which RemoveUnusedTabs leaves more than one tab.
                InventoryLeftTabPrompt.gameObject.SetActive(inventoryMode == InventoryMode.InventoryModeAllGiftItems);
                InventoryRightTabPrompt.gameObject.SetActive(inventoryMode == InventoryMode.InventoryModeAllGiftItems);
            }
            
            private void RemoveUnusedTabs(InventoryMode inventoryMode)
            {
                // The all-gift-items mode shows all four tabs, and each single-category mode shows
                // only its own tab.
                switch (inventoryMode)
                {
                    case InventoryMode.InventoryModeAllGiftItems:
                        AllItemsTab.gameObject.SetActive(true);
                        MagicItemsTab.gameObject.SetActive(true);
                        TalismansTab.gameObject.SetActive(true);
                        CraftingTab.gameObject.SetActive(true);
                        break;
                    case InventoryMode.InventoryModeMagicItems:
                        AllItemsTab.gameObject.SetActive(false);
                        MagicItemsTab.gameObject.SetActive(true);
                        TalismansTab.gameObject.SetActive(false);
                        CraftingTab.gameObject.SetActive(false);
                        break;
                    case InventoryMode.InventoryModeTalismans:
                        AllItemsTab.gameObject.SetActive(false);
                        MagicItemsTab.gameObject.SetActive(false);
                        TalismansTab.gameObject.SetActive(true);
                        CraftingTab.gameObject.SetActive(false);
                        break;
                    case InventoryMode.InventoryModeCrafting:
                        AllItemsTab.gameObject.SetActive(false);
                        MagicItemsTab.gameObject.SetActive(false);
                        TalismansTab.gameObject.SetActive(false);
                        CraftingTab.gameObject.SetActive(true);
                        break;
                }
            }
        }
    }
