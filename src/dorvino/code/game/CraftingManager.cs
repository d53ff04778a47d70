/*
 * Drives the forge crafting screen. On the left is a column of component slots: a blueprint, an
 * ore, up to three enhancements and up to three runes, plus craft and cancel buttons. On the right
 * are panels for picking blueprints or components, for paying to unlock a slot, and for previewing
 * the result. Cell focus and click events set currentComponentType and the details text, and
 * OnSelect then opens the matching right-hand panel; the pickers hand their choice back through
 * BlueprintSelected, ComponentSelected or ComponentsSelectionDismissed, which fill cells and
 * return focus to the left. Crafting needs a blueprint and an ore: Craft removes the ore and
 * enhancements from the inventory, collects rune names and forge-specific effects, posts a
 * CraftWeapon event and closes. Confirmation overlays save prompt and navigation state on show and
 * restore it on hide, and world flags decide which extra slots are open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;
using dorvino.code.engine;
using dorvino.code.engine.ui.menus;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.user_data.data;
using dorvino.code.game.user_data.states;
using dorvino.code.game.utils;
using dorvino.code.game.ui;

namespace dorvino.code.game
{
    /// <summary>
    /// Implements the anvil-upgrades delegate so the upgrades menu it opens can report pointer
    /// hover and its closing back here. The show/hide base supplies playerController, the menu
    /// added and closing hooks, CloseMenu, ScreenCanBeClosedByUser and input polling.
    /// </summary>
    public class CraftingManager : DorvinoShowHideScreenManager, AnvilUpgradesManagerDelegate
    {
        [Header("Managers")]
        public GameObject BlueprintsScreen;
        public GameObject ComponentsScreen;
        public GameObject ConfirmationScreen;
        public GameObject ResultsScreen;
        public GameObject CraftingScreen;

        /// <summary>
        /// Sub-managers for the right-hand panels and the two confirmation overlays. Picks come
        /// back through this class's public methods, and Craft finishes the craft confirmation.
        /// </summary>
        public BlueprintsMenuManager BlueprintsSelectionManager;
        public CraftingComponentsSelectionManager ComponentsSelectionManager;
        public CraftingConfirmationManager CraftingConfirmationManager;
        public CraftingResultsManager CraftingResultsManager;
        public ConfirmationScreenManager CancelConfirmationManager;

        [Header("Details Screen Thumbnails")]
        public Sprite BlueprintThumbnail;
        public Sprite OreThumbnail;
        public Sprite EnhancementThumbnail;
        public Sprite RuneThumbnail;

        [Header("Components Type Cells")]
        public UINavigationElementCraftingComponentsType BlueprintCell;
        public UINavigationElementCraftingComponentsType OreCell_1;
        public UINavigationElementCraftingComponentsType EnhancementCell_1;
        public UINavigationElementCraftingComponentsType EnhancementCell_2;
        public UINavigationElementCraftingComponentsType EnhancementCell_3;
        public UINavigationElementCraftingComponentsType RuneCell_1;
        public UINavigationElementCraftingComponentsType RuneCell_2;
        public UINavigationElementCraftingComponentsType RuneCell_3;
        public UINavigationElementCraftingButton CraftButton;
        public UINavigationElementCraftingButton CancelButton;

        [Header("Navigation Controller")]
        public UINavigationControllerCrafting ComnponentTypeNavigationController;
        
        [Header("Details Screen Components")]
        public Image DetailsThumbnail;
        public TextMeshProUGUI ComponentNameText;
        public TextMeshProUGUI ComponentTypeText;
        public TextMeshProUGUI ComponentDescriptionText;

        [HideInInspector]
        public ForgeType ForgeType;

        /// <summary>
        /// Used only to reset navigation data when the pointer hovers the anvil-upgrades entry.
        /// </summary>
        public UINavigationController ComponentsSelection;

        [Header("Slot Unlock")]
        public GameObject SlotCostScreen;
        public SlotCostManager SlotCostManager;
        public ControllerAwarePrompt SelectAction;
        public ControllerAwarePrompt ChooseComponent;
        public ControllerAwarePrompt CancelAction;

        /// <summary>
        /// Cell that most recently took focus. UpdateCurrentCell deselects the previous one when
        /// focus moves. It is reset to null on each menu open, and CheckControllerTypeChanged does
        /// nothing while it is null.
        /// </summary>
        UINavigationElementCraftingComponentsType lastSelectedCell;

        /// <summary>
        /// Slot or button that currently has focus. OnSelect branches on it, and ComponentSelected
        /// writes the picked item into the cell it maps to, so it must still name the slot being
        /// edited when a pick returns.
        /// </summary>
        ComponentType currentComponentType;
        WeaponDefinition currentBlueprint;
        /// <summary>
        /// Set while either confirmation overlay is shown. OnSelect ignores input while it is set.
        /// </summary>
        bool isAskingForConfirmation;
        /// <summary>
        /// Set back to true on every menu open and by the cancel button. Craft clears it just
        /// before closing, so OnMenuClosing posts CraftingCancelled for every close except one that
        /// follows a craft.
        /// </summary>
        private bool closeActionIsCancelled = true;
        /// <summary>
        /// Left means the slot column has focus and right means a picker panel has it. Only
        /// FocusOnComponentTypeSelection sets it. The overlays read it to restore focus, and
        /// ListenToUserInput reads it to decide whether back is handled.
        /// </summary>
        UISalvageController.FocusTarget focusTarget;

        /// <summary>
        /// Prompt and navigation states captured by the Show methods for the two overlays and put
        /// back by the matching Hide methods. Both overlays share these fields.
        /// </summary>
        bool lastStateForChoseComponentPrompt;
        bool lastStateForComponentsTypesNavigations;
        bool lastStateForSelectActionPrompt;

        /// <summary>
        /// Name of the last active input device seen. It starts null, so the first update that has
        /// a player controller counts as a change.
        /// </summary>
        private string lastControllerType;

        #region Lifecycle

        void Start()
        {
            AddComponentsTypesCallbacks();
            // Both the select and the choose prompts go to OnSelect. Which panel opens depends on
            // currentComponentType, not on which prompt fired.
            SelectAction.OnUserAction += OnSelect;
            ChooseComponent.OnUserAction += OnSelect;
            
            // Cancelling the quit overlay just hides it. Confirming hides it and closes the menu.
            CancelConfirmationManager.OnUserCancelAction += HideCancelConfirmation;
            CancelConfirmationManager.OnUserConfirmAction += OnUserConfirm;
        }

        void Destroy()
        {
            // Reverses the handler subscriptions made in Start.
            RemoveComponentsTypesCallbacks();
            SelectAction.OnUserAction -= OnSelect;
            ChooseComponent.OnUserAction -= OnSelect;
            
            CancelConfirmationManager.OnUserCancelAction -= HideCancelConfirmation;
            CancelConfirmationManager.OnUserConfirmAction -= OnUserConfirm;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Runs each frame so focus and the cancel prompt follow a switch between
            // mouse/keyboard and a gamepad.
            CheckControllerTypeChanged();
        }

        #endregion

        #region AnvilUpgradesManagerDelegate

        public void OnAnvilUpgradesMouseOver()
        {
            // Clears the component selection's navigation state while the pointer is over the
            // anvil-upgrades entry.
            ComponentsSelection.ResetNavigationData();
        }

        public void OnAnvilUpgradesMouseExit()
        {
        }

        public void OnAnvilUpgrades()
        {
            AnvilUpgradesArgs args;
            args = new AnvilUpgradesArgs
            {
                MenuName = "anvil_upgrades_menu",
                IsFirstMenu = false,
                AnvilUpgradesManagerDelegate = this,
                PlayerController = playerController
            };
            // Opens the upgrades menu as a non-first menu with this manager as its delegate.
            // AnvilUpgradesScreenClosed is the return path that rechecks ore and slot locks.
            DorvinoEventsHelper.PostAddMenuEvent(playerController, "anvil_upgrades_menu", args);

        }

        #endregion

        #region crafting components

        public UINavigationElementCraftingComponentsType GetComponentCellFromType(ComponentType componentType)
        {
            // Returns null for any type not listed, including Ore_2 and the craft and cancel
            // button types. ComponentClear checks for null before touching the cell.
            switch (componentType) {
                case ComponentType.ComponentTypeBlueprint:
                    return BlueprintCell;
                case ComponentType.ComponentTypeOre_1:
                    return OreCell_1;
                case ComponentType.ComponentTypeEnhancement_1:
                    return EnhancementCell_1;
                case ComponentType.ComponentTypeEnhancement_2:
                    return EnhancementCell_2;
                case ComponentType.ComponentTypeEnhancement_3:
                    return EnhancementCell_3;
                case ComponentType.ComponentTypeRune_1:
                    return RuneCell_1;
                case ComponentType.ComponentTypeRune_2:
                    return RuneCell_2;
                case ComponentType.ComponentTypeRune_3:
                    return RuneCell_3;
                default:
                    return null;
            }
        }

        bool IsComponentCellUnlocked(ComponentType componentType)
        {
            // Counts how many of the five named rune upgrades are set. Rune slots 2 and 3 also
            // open on that count. Example: with svarog, perun and veles set, the count is 3, so
            // Rune_2 is open, but Rune_3 stays locked unless anvil_upgrade_rune_3 is true.
            int unlockedRunes = 0;
            if(DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_rune_svarog",  "true")) {
                unlockedRunes++;
            }
            if(DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_rune_dazbog", "true")) {
                unlockedRunes++;
            }
            if(DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_rune_chernobog", "true")) {
                unlockedRunes++;
            }
            if(DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_rune_perun", "true")) {
                unlockedRunes++;
            }
            if(DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_rune_veles", "true")) {
                unlockedRunes++;
            }
            
            // Enhancement slots 2 and 3 each need their own flag. Rune slot 2 opens with its flag
            // or at least three rune upgrades, and rune slot 3 with its flag or all five.
            switch (componentType) {
                case ComponentType.ComponentTypeEnhancement_2:    
                    return DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_enhancements_2", "true");
                case ComponentType.ComponentTypeEnhancement_3:
                    return DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_enhancements_3", "true");
                case ComponentType.ComponentTypeRune_2:
                    return DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_rune_2", "true")
                        || unlockedRunes >= 3;
                case ComponentType.ComponentTypeRune_3:
                    return DorvinoGame.CurrentGame.WorldFlags.FlagHasState("anvil_upgrade_rune_3", "true")
                        || unlockedRunes >= 5;
            }
            // Blueprint, ore, the first enhancement and first rune slots, and both buttons always
            // count as unlocked.
            return true;
        }

        /// <summary>
        /// Handles the select action for whatever has focus. It returns at once on the cancel
        /// button or while an overlay is shown. On the craft button it opens the craft confirmation
        /// only when a blueprint and an ore are set. For a slot it hides every panel and prompt,
        /// then opens the blueprint list, the component picker, or the slot-cost panel when the
        /// slot is locked.
        /// </summary>
        protected virtual void OnSelect(ControllerAwarePrompt sender)
        {
            if (currentComponentType == ComponentType.ComponentTypeCancelButton)
            {
                return;
            }
            
            if (isAskingForConfirmation) {
                return;
            }
            if (currentComponentType == ComponentType.ComponentTypeCraftButton)
            {
                if (currentBlueprint != null && OreCell_1.RepresentedComponent != null) {
                    ShowCraftingConfirmation();
                }

                return;
            }
            // Everything is hidden first so that only the panel chosen below ends up visible.
            CancelAction.gameObject.SetActive(false);
            ChooseComponent.gameObject.SetActive(false);
            SelectAction.gameObject.SetActive(false);
            ResultsScreen.SetActive(false);
            BlueprintsScreen.SetActive(false);
            SlotCostScreen.SetActive(false);
            ComponentsScreen.SetActive(false);
            switch (currentComponentType) {
                case ComponentType.ComponentTypeBlueprint:
                    BlueprintCell.Selected();
                    // Hands the current player controller to the blueprint list before resetting
                    // it with this manager.
                    BlueprintsSelectionManager.UpdatePlayerController(playerController);
                    
                    BlueprintsSelectionManager.ResetMenu(this);
                    BlueprintsScreen.SetActive(true);
                    // Focus moves to the right-hand panel, which disables slot navigation and
                    // hides the choose prompt.
                    FocusOnComponentTypeSelection(false);
                    ResultsScreen.SetActive(false);
                    
                    // Highlights the picker entry that matches what the slot already holds, if it
                    // holds anything.
                    ReselectPreviousSelectedComponentCell(currentComponentType);
                    
                    break;
                
                case ComponentType.ComponentTypeOre_1:
                    ComponentsScreen.SetActive(true);
                    // The ore list is built for the current blueprint, which may still be null.
                    ComponentsSelectionManager.UpdateForComponentsChoice(playerController, currentComponentType, currentBlueprint);
                    OreCell_1.Selected();
                    FocusOnComponentTypeSelection(false);
                    ResultsScreen.SetActive(false);

                    ReselectPreviousSelectedComponentCell(currentComponentType);
                    break;
                
                case ComponentType.ComponentTypeEnhancement_1:
                case ComponentType.ComponentTypeEnhancement_2:
                case ComponentType.ComponentTypeEnhancement_3:
                case ComponentType.ComponentTypeRune_1:
                case ComponentType.ComponentTypeRune_2:
                case ComponentType.ComponentTypeRune_3:
  
                    UINavigationElementCraftingComponentsType cell = GetComponentCellFromType(currentComponentType);
                    cell.Selected();
                    // Prepares the slot-cost panel for this slot before the lock check decides
                    // whether that panel or the picker is shown.
                    SlotCostManager.ResetForSlotType(currentComponentType, this, playerController);
                    if (IsComponentCellUnlocked(currentComponentType))
                    {
                        ComponentsScreen.SetActive(true);
                        ComponentsSelectionManager.UpdateForComponentsChoice(playerController, currentComponentType, currentBlueprint);
                        FocusOnComponentTypeSelection(false);
                        ResultsScreen.SetActive(false);

                        ReselectPreviousSelectedComponentCell(currentComponentType);
                        
                        // The details area shows the held item when the slot is filled, and the
                        // generic slot text otherwise.
                        if (lastSelectedCell.isFilled)
                        {
                            UpdateCurrentEquipedItemDescription(lastSelectedCell.RepresentedComponent);
                        }
                        else
                        {
                            UpdateComponentTypeDescription(currentComponentType);
                        }
                    }
                    else
                    {
                        // For a locked slot the cost panel is shown in place of the picker.
                        // FocusOnComponentTypeSelection is not called, so slot navigation keeps
                        // its state, and only the cancel prompt is made visible.
                        SlotCostScreen.SetActive(true);
                        CancelAction.gameObject.SetActive(true);
                    }
                    break;
            }
        }

        
        
        #endregion

        #region DorvinoShowHideScreenManager

        /// <summary>
        /// Runs when the crafting menu is pushed. Arguments that carry a player controller trigger
        /// a full reset: post-processing and opening sound, the player set on this manager and both
        /// overlays, the forge type, the blueprint and all cells, and lock states from world flags.
        /// Without such arguments the earlier slot contents stay. In every case the craft button is
        /// refreshed, the close is treated as a cancel until a craft runs, and the results preview
        /// is shown.
        /// </summary>
        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);
                        
            CraftingUIRequestedArgs args = eventArgs as CraftingUIRequestedArgs;
            // Hides any leftover craft overlay and re-enables closing by the user before the state
            // is rebuilt.
            HideCraftingConfirmation();
            
            if (args != null && args.PlayerController != null)
            {
                Globals.Instance.PostProcEffects.TransitionTo(PostProcType.Regular);
                DorvinoEventsHelper.PostUISoundEvent(UISfx.RadialWheelOpen);
                UpdatePlayerController(args.PlayerController);
                CraftingConfirmationManager.ResetMenu(args.PlayerController, this);
                CancelConfirmationManager.ResetMenu(args.PlayerController);

                ForgeType = args.ForgeType;
                currentBlueprint = null;
                lastSelectedCell = null;
                BlueprintCell.ReturnToDefaultState();
                OreCell_1.ReturnToDefaultState();
                EnhancementCell_1.ReturnToDefaultState();
                EnhancementCell_2.ReturnToDefaultState();
                EnhancementCell_3.ReturnToDefaultState();
                RuneCell_1.ReturnToDefaultState();
                RuneCell_2.ReturnToDefaultState();
                RuneCell_3.ReturnToDefaultState();
                // Clears every slot type, including Ore_2. Because Ore_2 has no cell, its clear
                // only blanks the details and refreshes the craft button.
                AllComponentsClear();

                ComnponentTypeNavigationController.DeselectAllHighlightedButtons();
                // A gamepad user starts with the first slot highlighted. Mouse and keyboard users
                // start with nothing highlighted.
                if (IsUsingController()) {
                    ComnponentTypeNavigationController.SelectElementAtIndex(0);
                }
                
                FocusOnComponentTypeSelection(true);
                // Unlocks the always-open cells, plus any extra slots whose world flags are set.
                PrepareComopentsStates();
            }
            
            AdjustCraftButtonState();

            // Reset here so that closing without crafting posts CraftingCancelled.
            closeActionIsCancelled = true;
            ShowResults();
        }

        protected override void OnMenuClosing()
        {
            base.OnMenuClosing();
            // Restores normal post-processing. A cancel is reported unless Craft cleared
            // closeActionIsCancelled just before closing.
            Globals.Instance.PostProcEffects.TransitionTo(PostProcType.None);
            if (closeActionIsCancelled)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CraftingCancelled, null);
            }
        }

        #endregion

        /// <summary>
        /// Stores the controller in the base field and passes it to the base class's navigation
        /// controllers.
        /// </summary>
        public void UpdatePlayerController(PlayerController playerController)
        {
            this.playerController = playerController;
            UpdateNavigationControllers(playerController);
        }

        #region Private Methods

        void AddComponentsTypesCallbacks()
        {
            // The blueprint cell has its own handlers. The seven other slots share one set that
            // reads the cell's ComponentType. Craft and Cancel buttons also get a triggered event,
            // which routes to their click logic.
            BlueprintCell.OnCellSelected += BlueprintCellSelected;
            BlueprintCell.OnCellDeselected += BlueprintCellDeselected;
            BlueprintCell.OnCellClicked += BlueprintCellClicked;
            
            OreCell_1.OnCellSelected += CraftingComponentCell_Selected;
            OreCell_1.OnCellDeselected += CraftingComponentCell_Deselected;
            OreCell_1.OnCellClicked += CraftingComponentCell_Clicked;

            EnhancementCell_1.OnCellSelected += CraftingComponentCell_Selected;
            EnhancementCell_1.OnCellDeselected += CraftingComponentCell_Deselected;
            EnhancementCell_1.OnCellClicked += CraftingComponentCell_Clicked;

            EnhancementCell_2.OnCellSelected += CraftingComponentCell_Selected;
            EnhancementCell_2.OnCellDeselected += CraftingComponentCell_Deselected;
            EnhancementCell_2.OnCellClicked += CraftingComponentCell_Clicked;

            EnhancementCell_3.OnCellSelected += CraftingComponentCell_Selected;
            EnhancementCell_3.OnCellDeselected += CraftingComponentCell_Deselected;
            EnhancementCell_3.OnCellClicked += CraftingComponentCell_Clicked;

            RuneCell_1.OnCellSelected += CraftingComponentCell_Selected;
            RuneCell_1.OnCellDeselected += CraftingComponentCell_Deselected;
            RuneCell_1.OnCellClicked += CraftingComponentCell_Clicked;

            RuneCell_2.OnCellSelected += CraftingComponentCell_Selected;
            RuneCell_2.OnCellDeselected += CraftingComponentCell_Deselected;
            RuneCell_2.OnCellClicked += CraftingComponentCell_Clicked;

            RuneCell_3.OnCellSelected += CraftingComponentCell_Selected;
            RuneCell_3.OnCellDeselected += CraftingComponentCell_Deselected;
            RuneCell_3.OnCellClicked += CraftingComponentCell_Clicked;

            CraftButton.OnCellTriggered += CraftButtonTriggered;
            CraftButton.OnCellSelected += CraftButtonSelected;
            CraftButton.OnCellDeselected += CraftButtonDeselected;
            CraftButton.OnCellClicked += CraftButtonClicked;

            CancelButton.OnCellTriggered += CancelButtonTriggered;
            CancelButton.OnCellSelected += CancelButtonSelected;
            CancelButton.OnCellDeselected += CancelButtonDeselected;
            CancelButton.OnCellClicked += CancelButtonClicked;
        }

        void RemoveComponentsTypesCallbacks()
        {
            // Unhooks the handlers added in AddComponentsTypesCallbacks.
            BlueprintCell.OnCellSelected -= BlueprintCellSelected;
            BlueprintCell.OnCellDeselected -= BlueprintCellDeselected;
            BlueprintCell.OnCellClicked -= BlueprintCellClicked;
            
            OreCell_1.OnCellSelected -= CraftingComponentCell_Selected;
            OreCell_1.OnCellDeselected -= CraftingComponentCell_Deselected;
            OreCell_1.OnCellClicked -= CraftingComponentCell_Clicked;

            EnhancementCell_1.OnCellSelected -= CraftingComponentCell_Selected;
            EnhancementCell_1.OnCellDeselected -= CraftingComponentCell_Deselected;
            EnhancementCell_1.OnCellClicked -= CraftingComponentCell_Clicked;

            EnhancementCell_2.OnCellSelected -= CraftingComponentCell_Selected;
            EnhancementCell_2.OnCellDeselected -= CraftingComponentCell_Deselected;
            EnhancementCell_2.OnCellClicked -= CraftingComponentCell_Clicked;

            EnhancementCell_3.OnCellSelected -= CraftingComponentCell_Selected;
            EnhancementCell_3.OnCellDeselected -= CraftingComponentCell_Deselected;
            EnhancementCell_3.OnCellClicked -= CraftingComponentCell_Clicked;

            RuneCell_1.OnCellSelected -= CraftingComponentCell_Selected;
            RuneCell_1.OnCellDeselected -= CraftingComponentCell_Deselected;
            RuneCell_1.OnCellClicked -= CraftingComponentCell_Clicked;

            RuneCell_2.OnCellSelected -= CraftingComponentCell_Selected;
            RuneCell_2.OnCellDeselected -= CraftingComponentCell_Deselected;
            RuneCell_2.OnCellClicked -= CraftingComponentCell_Clicked;

            RuneCell_3.OnCellSelected -= CraftingComponentCell_Selected;
            RuneCell_3.OnCellDeselected -= CraftingComponentCell_Deselected;
            RuneCell_3.OnCellClicked -= CraftingComponentCell_Clicked;

            CraftButton.OnCellSelected -= CraftButtonSelected;
            CraftButton.OnCellDeselected -= CraftButtonDeselected;
            CraftButton.OnCellClicked -= CraftButtonClicked;
            
            CancelButton.OnCellSelected -= CancelButtonSelected;
            CancelButton.OnCellDeselected -= CancelButtonDeselected;
            CancelButton.OnCellClicked -= CancelButtonClicked;
        }
        
        private void UpdateCurrentCell(UINavigationElementCraftingComponentsType cell) {
            // The Unity object check treats a null or destroyed cell as absent. Focus moving back
            // to the same cell causes no deselect.
            if (lastSelectedCell && lastSelectedCell != cell) {
                lastSelectedCell.Deselected();
            }
            lastSelectedCell = cell;
            
            // Syncs the navigation index with a cell chosen by pointer or code, so later pad or
            // key movement starts from it.
            ComnponentTypeNavigationController.UpdateNavigationIndexWithCell(cell);
        }
        
        /// <summary>
        /// Focus on the blueprint slot shows the choose and cancel prompts, the generic blueprint
        /// text and the results preview, and hides the slot-cost panel.
        /// </summary>
        void BlueprintCellSelected(UINavigationElementCraftingComponentsType cell)
        {
            
            CancelAction.gameObject.SetActive(true);
            ChooseComponent.gameObject.SetActive(true);
            SelectAction.gameObject.SetActive(false);
            UpdateCurrentCell(cell);
            currentComponentType = ComponentType.ComponentTypeBlueprint;
            UpdateComponentTypeDescription(currentComponentType);
            SlotCostScreen.SetActive(false);
            ResultsScreen.SetActive(true);
        }

        void BlueprintCellDeselected(UINavigationElementCraftingComponentsType cell)
        {
        }
        
        void BlueprintCellClicked(UINavigationElementCraftingComponentsType cell)
        {
            // A click focuses the slot and then selects it, so the blueprint list opens in one
            // step.
            BlueprintCellSelected(BlueprintCell);
            OnSelect(null);
            ResultsScreen.SetActive(false);
        }

        /// <summary>
        /// Shared focus handler for the ore, enhancement and rune slots. It deselects the craft
        /// button, records the slot type, and shows either the held item or the generic text. A
        /// locked slot shows the cost panel with only the cancel prompt. An open slot shows the
        /// results preview with the choose and cancel prompts.
        /// </summary>
        void CraftingComponentCell_Selected(UINavigationElementCraftingComponentsType cell)
        {
            CraftButton.Deselected();
            SelectAction.gameObject.SetActive(false);
            currentComponentType = cell.ComponentType;
            UpdateCurrentCell(cell);
            if (cell.isFilled)
            {
                UpdateCurrentEquipedItemDescription(cell.RepresentedComponent);
            }
            else
            {
                UpdateComponentTypeDescription(cell.ComponentType);
            }

            if (!IsComponentCellUnlocked(currentComponentType)) {
                CancelAction.gameObject.SetActive(true);
                ChooseComponent.gameObject.SetActive(false);
                ResultsScreen.SetActive(false);
                SlotCostScreen.SetActive(true);

                // The cost panel is refreshed for this slot each time the slot gains focus while
                // locked.
                SlotCostManager.ResetForSlotType(currentComponentType, this, playerController);

            } else {
                ResultsScreen.SetActive(true);
                SlotCostScreen.SetActive(false);
                ChooseComponent.gameObject.SetActive(true);
                CancelAction.gameObject.SetActive(true);
            }
        }

        void CraftingComponentCell_Deselected(UINavigationElementCraftingComponentsType cell)
        {
        }
        
        void CraftingComponentCell_Clicked(UINavigationElementCraftingComponentsType cell)
        {
            // Runs focus first so currentComponentType names this cell before OnSelect branches on
            // it.
            CraftingComponentCell_Selected(cell);
            OnSelect(null);
        }

        void CraftButtonTriggered(UINavigationElementCraftingButton cell) {
            // The triggered event goes through the same check as a click, so crafting needs a
            // blueprint and an ore either way.
            CraftButtonClicked(null);
        }
        
        /// <summary>
        /// Setting the craft-button type makes a later OnSelect open the craft confirmation. The
        /// details area is blanked while the button has focus.
        /// </summary>
        void CraftButtonSelected(UINavigationElementCraftingButton cell)
        {
            currentComponentType = ComponentType.ComponentTypeCraftButton;
            ChooseComponent.gameObject.SetActive(false);
            SelectAction.gameObject.SetActive(true);
            CancelAction.gameObject.SetActive(true);
            ClearComponentTypeDescription();
        }

        void CraftButtonDeselected(UINavigationElementCraftingButton cell)
        {
        }
        
        void CraftButtonClicked(UINavigationElementCraftingButton cell)
        {
            if (currentBlueprint != null && OreCell_1.RepresentedComponent != null)
            {
                ShowCraftingConfirmation();
            }
        }
        
        void CancelButtonTriggered(UINavigationElementCraftingButton cell)
        {
            // Both trigger and click on the cancel button mark the close as a cancel and pass it
            // to the base class's cancel handling.
            closeActionIsCancelled = true;
            OnUserPressedCancel();
        }
        
        void CancelButtonSelected(UINavigationElementCraftingButton cell)
        {
            // Shows select and cancel prompts but leaves currentComponentType alone.
            ChooseComponent.gameObject.SetActive(false);
            SelectAction.gameObject.SetActive(true);
            CancelAction.gameObject.SetActive(true);
        }

        void CancelButtonDeselected(UINavigationElementCraftingButton cell)
        {
        }
        
        void CancelButtonClicked(UINavigationElementCraftingButton cell)
        {
            closeActionIsCancelled = true;
            OnUserPressedCancel();
        }
        
        
        /// <summary>
        /// Fills the details area with the generic title, slot name and description for a slot
        /// type. Ore_2 shares the ore text. Button types match no case and leave the details as
        /// they were.
        /// </summary>
        private void UpdateComponentTypeDescription(ComponentType componentType)
        {
            switch (componentType) {
                case ComponentType.ComponentTypeBlueprint:
                    DetailsThumbnail.gameObject.SetActive(true);
                    DetailsThumbnail.sprite = BlueprintThumbnail;
                    ComponentNameText.text = LocalizedStrings.GetString("UI.Crafting.Blueprint.title");
                    ComponentTypeText.text = LocalizedStrings.GetString("UI.Crafting.Blueprint.slot.name");
                    ComponentDescriptionText.text = LocalizedStrings.GetString("UI.Crafting.Blueprint.slot.desc");
                    
                    break;
                case ComponentType.ComponentTypeOre_1:
                case ComponentType.ComponentTypeOre_2:
                    DetailsThumbnail.gameObject.SetActive(true);
                    DetailsThumbnail.sprite = OreThumbnail;
                    ComponentNameText.text = LocalizedStrings.GetString("Inventory.ItemType.Ore");
                    ComponentTypeText.text = LocalizedStrings.GetString("UI.Crafting.Ore.slot.name");
                    ComponentDescriptionText.text = LocalizedStrings.GetString("UI.Crafting.Ore.slot.desc");
                    break;
                case ComponentType.ComponentTypeEnhancement_1:
                case ComponentType.ComponentTypeEnhancement_2:
                case ComponentType.ComponentTypeEnhancement_3:
                    DetailsThumbnail.gameObject.SetActive(true);
                    DetailsThumbnail.sprite = EnhancementThumbnail;
                    ComponentNameText.text = LocalizedStrings.GetString("Inventory.ItemType.Enhancement");
                    ComponentTypeText.text = LocalizedStrings.GetString("UI.Crafting.Enhancements.slot.name");
                    ComponentDescriptionText.text = LocalizedStrings.GetString("UI.Crafting.Enhancements.slot.desc");
                    break;
                case ComponentType.ComponentTypeRune_1:
                case ComponentType.ComponentTypeRune_2:
                case ComponentType.ComponentTypeRune_3:
                    DetailsThumbnail.gameObject.SetActive(true);
                    DetailsThumbnail.sprite = RuneThumbnail;
                    ComponentNameText.text = LocalizedStrings.GetString("UI.Crafting.Rune.title");
                    ComponentTypeText.text = LocalizedStrings.GetString("UI.Crafting.Rune.slot.name");
                    ComponentDescriptionText.text = LocalizedStrings.GetString("UI.Crafting.Rune.slot.desc");
                    break;
            }
        }
        
        /// <summary>
        /// Shows the held item's sprite, display name and hint. The type line uses the localized
        /// enhancement item-type label for every item, whatever its slot.
        /// </summary>
        private void UpdateCurrentEquipedItemDescription(Item item) {
            DetailsThumbnail.gameObject.SetActive(true);
            DetailsThumbnail.sprite = item.UISprite;
            ComponentNameText.text = item.DisplayName;

            ComponentTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Enhancement");
            ComponentDescriptionText.text = item.DisplayHint;
        }
        
        /// <summary>
        /// Hides the thumbnail and blanks all three text fields. The craft button's focus handler
        /// and every ComponentClear call use it.
        /// </summary>
        private void ClearComponentTypeDescription()
        {
            DetailsThumbnail.gameObject.SetActive(false);
            ComponentNameText.text = string.Empty;
            ComponentTypeText.text = string.Empty;
            ComponentDescriptionText.text = string.Empty;
        }
        
        /// <summary>
        /// Unlocks the blueprint, ore, first enhancement and first rune cells unconditionally, and
        /// each extra slot only when IsComponentCellUnlocked allows it. It runs on menu open and
        /// again after the upgrades menu closes, so newly bought slots open.
        /// </summary>
        void PrepareComopentsStates() 
        {
            BlueprintCell.Unlock();
            OreCell_1.Unlock();
            EnhancementCell_1.Unlock();
            RuneCell_1.Unlock();

            if (IsComponentCellUnlocked(ComponentType.ComponentTypeEnhancement_2)) {
                EnhancementCell_2.Unlock();
            }
            if (IsComponentCellUnlocked(ComponentType.ComponentTypeEnhancement_3)) {
                EnhancementCell_3.Unlock();
            }
            if (IsComponentCellUnlocked(ComponentType.ComponentTypeRune_2)) {
                RuneCell_2.Unlock();
            }
            if (IsComponentCellUnlocked(ComponentType.ComponentTypeRune_3)) {
                RuneCell_3.Unlock();
            }
        }
        
        /// <summary>
        /// Drops the chosen blueprint and empties its cell. This leaves the craft button
        /// non-interactable.
        /// </summary>
        public void BlueprintClear()
        {
            currentBlueprint = null;
            BlueprintCell.ComponentThumbnail.enabled = false;
            BlueprintCell.CellCleared();
            AdjustCraftButtonState();
        }

        /// <summary>
        /// Receives a pick from the blueprint list. It looks up the blueprint sprite in the content
        /// library, fills the cell, and stores the name id so ReselectPreviousSelectedComponentCell
        /// can find it again.
        /// </summary>
        public void BlueprintSelected(WeaponDefinition blueprint)
        {
            currentBlueprint = blueprint;
            string weaponSpriteId = blueprint.GetBlueprintSpriteId();
            ContentLibrary contentLibrary = Globals.Instance.ContentLibrary;
            Sprite sprite = contentLibrary.WeaponSprites.GetById(weaponSpriteId);
            BlueprintCell.ComponentThumbnail.enabled = true;
            BlueprintCell.ComponentThumbnail.sprite = sprite;
            BlueprintCell.RepresentedItemID = blueprint.GetNameId();
            BlueprintCell.CellFilled();

            // All three enhancement slots are emptied whenever a blueprint is chosen. The ore and
            // rune slots keep their contents.
            ComponentClear(ComponentType.ComponentTypeEnhancement_1);
            ComponentClear(ComponentType.ComponentTypeEnhancement_2);
            ComponentClear(ComponentType.ComponentTypeEnhancement_3);
            
            AdjustCraftButtonState();
            // Focus returns to the slot column and the preview is rebuilt for the new blueprint.
            FocusOnComponentTypeSelection(true);
            UpdateComponentTypeDescription(ComponentType.ComponentTypeBlueprint);
            ShowResults();
        }

        void AllComponentsClear()
        {
            // Clears all nine slot types. Each call also blanks the details and refreshes the
            // craft button.
            ComponentClear(ComponentType.ComponentTypeBlueprint);
            ComponentClear(ComponentType.ComponentTypeOre_1);
            ComponentClear(ComponentType.ComponentTypeOre_2);
            ComponentClear(ComponentType.ComponentTypeEnhancement_1);
            ComponentClear(ComponentType.ComponentTypeEnhancement_2);
            ComponentClear(ComponentType.ComponentTypeEnhancement_3);
            ComponentClear(ComponentType.ComponentTypeRune_1);
            ComponentClear(ComponentType.ComponentTypeRune_2);
            ComponentClear(ComponentType.ComponentTypeRune_3);
        }
        
        /// <summary>
        /// Empties one slot's cell if the type maps to one; Ore_2 and button types skip that step.
        /// It then always blanks the details and refreshes the craft button.
        /// </summary>
        public void ComponentClear(ComponentType componentType) {
            UINavigationElementCraftingComponentsType cell = GetComponentCellFromType(componentType);
            if (cell != null) {
                cell.ComponentThumbnail.enabled = false;
                cell.CellCleared();
            }

            ClearComponentTypeDescription();
            AdjustCraftButtonState();
        }

        /// <summary>
        /// Receives a pick from the component picker. It writes the pick into the cell for
        /// currentComponentType, which OnSelect left naming the slot being edited. A null pick is
        /// ignored. Craft and ShowResults read the stored item, and
        /// ReselectPreviousSelectedComponentCell matches on the stored id.
        /// </summary>
        public void ComponentSelected(Item component)
        {
            if (component == null) return;
            
            UINavigationElementCraftingComponentsType cell = GetComponentCellFromType(currentComponentType);
            cell.ComponentThumbnail.enabled = true;
            cell.ComponentThumbnail.sprite = component.UISprite;
            cell.CellFilled();
            cell.RepresentedComponent = component;
            cell.RepresentedItemID = component.Id;
            
            UpdateCurrentEquipedItemDescription(component);
            AdjustCraftButtonState();
            FocusOnComponentTypeSelection(true);
            ShowResults();
        }

        /// <summary>
        /// The picker was closed without a choice. The craft button is refreshed, focus returns to
        /// the slot column, and the preview is shown again.
        /// </summary>
        public void ComponentsSelectionDismissed()
        {
            AdjustCraftButtonState();
            FocusOnComponentTypeSelection(true);
            ShowResults();
        }
        
        /// <summary>
        /// True gives focus to the slot column: choose prompt on, slot navigation enabled, target
        /// left. False hands focus to the right-hand panel and disables slot navigation. The cancel
        /// prompt stays visible except when focus is right and the last input came from a gamepad,
        /// which matches ListenToUserInput ignoring back in that case.
        /// </summary>
        public void FocusOnComponentTypeSelection(bool focusOnTypeSelection)
        {
            focusTarget = focusOnTypeSelection ? UISalvageController.FocusTarget.FocusTargetLeft : UISalvageController.FocusTarget.FocusTargetRight;
            ChooseComponent.gameObject.SetActive(focusOnTypeSelection);
            ComnponentTypeNavigationController.enabled = focusOnTypeSelection;
            ChooseComponent.gameObject.SetActive(focusOnTypeSelection);
            CancelAction.gameObject.SetActive(focusOnTypeSelection || (!focusOnTypeSelection && !IsUsingController()));
        }
        
        /// <summary>
        /// Closes the craft overlay and restores what ShowCraftingConfirmation saved. It then
        /// reapplies the picker's navigation and prompt state and the focus from focusTarget.
        /// Called with no earlier Show, as on menu open, it restores the saved fields as they
        /// stand, which start false.
        /// </summary>
        public void HideCraftingConfirmation()
        {
            isAskingForConfirmation = false;
            ScreenCanBeClosedByUser = true;
            CraftingConfirmationManager.gameObject.SetActive(false);
            ComnponentTypeNavigationController.enabled = lastStateForComponentsTypesNavigations;
            CancelAction.gameObject.SetActive(true);
            ChooseComponent.gameObject.SetActive(lastStateForChoseComponentPrompt);
            SelectAction.gameObject.SetActive(lastStateForSelectActionPrompt);
            ComponentsSelectionManager.ShouldDisableNavigationControllers(focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
            ComponentsSelectionManager.ShouldDisablePrompts(focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
            FocusOnComponentTypeSelection(focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
        }
        
        /// <summary>
        /// Blocks closing by the user and sets the flag OnSelect checks. Each state is saved before
        /// it is switched off; saving afterwards would make the Hide method restore false.
        /// </summary>
        public void ShowCraftingConfirmation() {
            ScreenCanBeClosedByUser = false;
            isAskingForConfirmation = true;
            CraftingConfirmationManager.gameObject.SetActive(true);
            lastStateForComponentsTypesNavigations = ComnponentTypeNavigationController.enabled;
            ComnponentTypeNavigationController.enabled = false;
            ComponentsSelectionManager.ShouldDisableNavigationControllers(true);
            ComponentsSelectionManager.ShouldDisablePrompts(true);
            CancelAction.gameObject.SetActive(false);
            lastStateForChoseComponentPrompt = ChooseComponent.gameObject.activeSelf;
            ChooseComponent.gameObject.SetActive(false);
            lastStateForSelectActionPrompt = SelectAction.gameObject.activeSelf;
            SelectAction.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Appends the cell item's asset name when the cell holds an item, and optionally removes
        /// one of that item from the player's inventory. An empty cell adds nothing.
        /// </summary>
        private void AddComponentFromCell(List<String> targetList, UINavigationElementCraftingComponentsType componcentCell, bool removeFromInventory)
        {
            if (componcentCell.RepresentedComponent != null)
            {
                string componentName = componcentCell.RepresentedComponent.name;
                targetList.Add(componentName);
                if (removeFromInventory)
                {
                    DorvinoGame.CurrentGame.Player.Inventory.RemoveItem(componentName, playerController.Entity, 1);
                }
            }
        }
        
        /// <summary>
        /// Runs when the craft confirmation is accepted. It consumes one ore and one of each
        /// enhancement, collects rune names without removing them, adds fixed effects for golden
        /// and ancient forges, and posts CraftWeapon. Example: a blueprint, an ore, one enhancement
        /// and two runes at a golden forge give 1 enhancement, 2 runes and 3 effects.
        /// </summary>
        public void Craft()
        {
            HideCraftingConfirmation();
    
            // Passed as the empty string when the ore cell holds nothing.
            string oreId = string.Empty;
            
            if (OreCell_1.RepresentedComponent !=  null)
            {
                oreId = OreCell_1.RepresentedComponent.name;
                DorvinoGame.CurrentGame.Player.Inventory.RemoveItem(oreId, playerController.Entity, 1);
            }

            List<String> enhancements = new List<string>();
            List<String> effects = new List<string>();
            List<String> runes = new List<string>();

            AddComponentFromCell(enhancements, EnhancementCell_1, true);
            AddComponentFromCell(enhancements, EnhancementCell_2, true);
            AddComponentFromCell(enhancements, EnhancementCell_3, true);

            // Runes are listed by name but are not removed from the inventory.
            AddComponentFromCell(runes, RuneCell_1, false);
            AddComponentFromCell(runes, RuneCell_2, false);
            AddComponentFromCell(runes, RuneCell_3, false);


            WorldFlags cW = DorvinoGame.CurrentGame.WorldFlags;
            if (ForgeType == ForgeType.ForgeTypeGolden) {
                effects.Add("enhancement_weapon_almost_unbreakable");
                effects.Add("enhancement_hot_stone");
                effects.Add("enhancement_ice_shard");
            }
            
            if (ForgeType == ForgeType.ForgeTypeAncient) {
                effects.Add("enhancement_iron_nails");
                effects.Add("enhancement_rotten_meat");
            }   

            // Built from the blueprint's asset name, not its name id.
            WeaponData weaponData = new WeaponData(currentBlueprint.name,
                oreId,
                enhancements,
                effects,
                runes
            );

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CraftWeapon, new CraftWeaponEventArgs{Weapon = weaponData});
            // Cleared before CloseMenu so OnMenuClosing does not also post CraftingCancelled.
            closeActionIsCancelled = false;
            CloseMenu();
        }
        
        private void AdjustCraftButtonState()
        {
            // The craft button is interactable only with both a blueprint and an ore. Enhancements
            // and runes are optional.
            var blueprintOK = currentBlueprint != null;
            var materialOK = OreCell_1.RepresentedComponent != null;

            CraftButton.SetInteractable(blueprintOK && materialOK);
        }
        
        public bool IsUsingController()
        {
            // Any device other than those named Mouse or Keyboard counts as a gamepad. It reads
            // playerController, so that field must be set first.
            string lastController = playerController.GetLastActiveController().name;
            if (lastController == "Mouse" || lastController == "Keyboard")
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Shows only the results panel. With no blueprint it asks for the default results.
        /// Otherwise it collects the filled enhancement items and then the rune items, in slot
        /// order, and passes them with the blueprint and the ore, which may be null, to the results
        /// manager.
        /// </summary>
        private void ShowResults(){
            BlueprintsScreen.SetActive(false);
            ComponentsScreen.SetActive(false);
            ResultsScreen.SetActive(true);
            SlotCostScreen.SetActive(false);
            if (!currentBlueprint) {
                CraftingResultsManager.SetDefaultResults();
            }
            else
            {
                List<Item> components = new List<Item>();

                if (EnhancementCell_1.RepresentedComponent != null)
                {
                    components.Add(EnhancementCell_1.RepresentedComponent);
                }
                
                if (EnhancementCell_2.RepresentedComponent != null)
                {
                    components.Add(EnhancementCell_2.RepresentedComponent);
                }
                
                if (EnhancementCell_3.RepresentedComponent != null)
                {
                    components.Add(EnhancementCell_3.RepresentedComponent);
                }

                if (RuneCell_1.RepresentedComponent != null)
                {
                    components.Add(RuneCell_1.RepresentedComponent);
                }
                
                if (RuneCell_2.RepresentedComponent != null)
                {
                    components.Add(RuneCell_2.RepresentedComponent);
                }
                
                if (RuneCell_3.RepresentedComponent != null)
                {
                    components.Add(RuneCell_3.RepresentedComponent);
                }

                CraftingResultsManager.UpdateResultDescription(currentBlueprint, OreCell_1.RepresentedComponent, components);
            }
        }

        #endregion

        #region AnvilUpgradesManagerDelegate

        /// <summary>
        /// Return path from the upgrades menu. If the chosen ore is no longer in the inventory, its
        /// slot is emptied. Focus then returns left, mouse and keyboard users get their slot
        /// navigation reset, lock states are recomputed, and the preview is rebuilt.
        /// </summary>
        public void AnvilUpgradesScreenClosed()
        {
            if (OreCell_1.RepresentedComponent != null && DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(OreCell_1.RepresentedComponent.Id) == 0) {
                ComponentClear(ComponentType.ComponentTypeOre_1);
            }
            FocusOnComponentTypeSelection(true);
            if (!IsUsingController()) {
                ComnponentTypeNavigationController.ResetNavigationData();
            }
            PrepareComopentsStates();
            ShowResults();
        }

        #endregion

        /// <summary>
        /// Per-frame input. It waits out inputDelayedFrames, and skips the frame when there is no
        /// player or a controller disconnect is in progress. The cursor is shown only for the
        /// keyboard controller.
        /// </summary>
        protected override void ListenToUserInput() {
            if (inputDelayedFrames > 0) {
                inputDelayedFrames--;
                return;
            }

            if (playerController == null) {
                return;
            }
            
            if (UIControllerDisconnect.disconnectInProgress) {
                return;
            }
            
            SupportedController controller = DorvinoInput.GetCurrentDorvinoController(playerController);
            Cursor.visible = controller == SupportedController.Keyboard;

            // Back is handled here for mouse and keyboard, or for a gamepad while the slot column
            // has focus. With a gamepad on a right-hand panel it is left unhandled here.
            bool canUserBack = (IsUsingController() == false) || (focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
            if (canUserBack) {
                
                // Menu and B both open the quit overlay, and only while the cancel prompt is
                // visible. The overlays hide that prompt, so back cannot stack a second overlay.
                if (playerController.PlayerInput.GetButtonUp("Menu") && CancelAction.gameObject.activeSelf) {
                    ShowCancelConfirmation();
                }
                
                if (playerController.PlayerInput.GetButtonUp("BButton") && CancelAction.gameObject.activeSelf) {
                    ShowCancelConfirmation();
                }
            }
        }

        /// <summary>
        /// Counterpart of HideCraftingConfirmation for the quit overlay. It restores the same
        /// shared saved fields.
        /// </summary>
        private void HideCancelConfirmation()
        {
            isAskingForConfirmation = false;
            ScreenCanBeClosedByUser = true;
            CancelConfirmationManager.gameObject.SetActive(false);
            ComnponentTypeNavigationController.enabled = lastStateForComponentsTypesNavigations;
            CancelAction.gameObject.SetActive(true);
            ChooseComponent.gameObject.SetActive(lastStateForChoseComponentPrompt);
            SelectAction.gameObject.SetActive(lastStateForSelectActionPrompt);
            ComponentsSelectionManager.ShouldDisableNavigationControllers(focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
            ComponentsSelectionManager.ShouldDisablePrompts(focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
            FocusOnComponentTypeSelection(focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
        }
        
        /// <summary>
        /// Counterpart of ShowCraftingConfirmation for the quit overlay. It overwrites the same
        /// saved fields.
        /// </summary>
        public void ShowCancelConfirmation() {
            ScreenCanBeClosedByUser = false;
            isAskingForConfirmation = true;
            CancelConfirmationManager.gameObject.SetActive(true);
            lastStateForComponentsTypesNavigations = ComnponentTypeNavigationController.enabled;
            ComnponentTypeNavigationController.enabled = false;
            ComponentsSelectionManager.ShouldDisableNavigationControllers(true);
            ComponentsSelectionManager.ShouldDisablePrompts(true);
            CancelAction.gameObject.SetActive(false);
            lastStateForChoseComponentPrompt = ChooseComponent.gameObject.activeSelf;
            ChooseComponent.gameObject.SetActive(false);
            lastStateForSelectActionPrompt = SelectAction.gameObject.activeSelf;
            SelectAction.gameObject.SetActive(false);
        }
        
        void OnUserConfirm()
        {
            // closeActionIsCancelled is still true here, so the close posts CraftingCancelled.
            HideCancelConfirmation();
            CloseMenu();
        }

        /// <summary>
        /// Highlights the entry in the now-open picker that matches the slot's current contents,
        /// and runs only for a filled cell. The slot type picks the blueprint, ore, enhancement or
        /// rune navigation controller. The first entry that matches is selected, and with no match
        /// the picker is left as it was.
        /// </summary>
        void ReselectPreviousSelectedComponentCell(ComponentType componentType)
        {
            UIInventoryNavigationController navigationController = null;
            if (lastSelectedCell.isFilled == true) {
                switch (componentType) {
                    case ComponentType.ComponentTypeBlueprint :
                        navigationController = BlueprintsSelectionManager.BlueprintNavigationController;
                        break;
                    case ComponentType.ComponentTypeOre_1:
                    case ComponentType.ComponentTypeOre_2:
                        navigationController = ComponentsSelectionManager.OreTableManager.ItemsNavigationController;
                        break;
                    case ComponentType.ComponentTypeEnhancement_1:
                    case ComponentType.ComponentTypeEnhancement_2:
                    case ComponentType.ComponentTypeEnhancement_3:
                        navigationController = ComponentsSelectionManager.EnhancementsTableManager.ItemsNavigationController;
                        break;
                    case ComponentType.ComponentTypeRune_1:
                    case ComponentType.ComponentTypeRune_2:
                    case ComponentType.ComponentTypeRune_3:
                        navigationController = ComponentsSelectionManager.RunesTableManager.ItemsNavigationController;
                        break;
                    default:
                        break;
                }
                
                foreach (UINavigationElementInventoryItem cell in navigationController.UIElements) {
                    // A cell with an empty stored id never counts as matching an item.
                    bool isSameItem = lastSelectedCell.RepresentedItemID != string.Empty && lastSelectedCell.RepresentedItemID == cell.ItemID;
                    // Blueprint match: any entry whose weapon definition has the same name id as
                    // the current blueprint.
                    bool isSameBluprint = currentBlueprint != null && cell.WeaponDefinition != null && currentBlueprint.GetNameId() == cell.WeaponDefinition.GetNameId();
                    if (isSameBluprint || isSameItem) {
                        cell.Selected();
                        return;
                    }
                }
            }
        }
        
        void CheckControllerTypeChanged()
        {
            // Fires once per change of device name. The name is recorded even when no cell has
            // focus yet.
            if (playerController && lastControllerType != playerController.GetLastActiveController().name)
            {
                lastControllerType = playerController.GetLastActiveController().name;
                if (lastSelectedCell == null) {
                    return;
                }
                
                // Reapplies the current focus so the cancel prompt follows the new device.
                FocusOnComponentTypeSelection(focusTarget == UISalvageController.FocusTarget.FocusTargetLeft);
            }
        }
    }
}
