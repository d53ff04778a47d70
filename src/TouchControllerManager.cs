/*
 * Shows and hides the on-screen touch controls to match the input mode, the active controller maps
 * and game events. Each button group has a ControlState, and a group shows only when it is not
 * force-hidden, is enabled and its map is active. Update switches touch mode on for a touch, a
 * left mouse press or a custom controller, and off for a joystick. It then passes each event kind
 * with a cached handler to the event bus. Handlers edit the states and call RefreshControls, which
 * pushes changes to the GameObjects. Menus, crafting and dialogue set forceHide without a backup,
 * so the closing event restores the earlier values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using dorvino;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.items;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

using UnityEngine;
using UnityEngine.UI;
using Rewired.ComponentControls;

/// <summary>
/// Also keeps the equipped weapon, secondary and magic-item icons in step with inventory events.
/// </summary>
public class TouchControllerManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by the first instance that finds it null.
    /// </summary>
    public static TouchControllerManager instance;

    /// <summary>
    /// Controls are routed by name substring in SwitchDialogueControls, so these names must contain
    /// "Continue", "Skip" or "Back" to be shown.
    /// </summary>
    public GameObject[] UIControls;
    public GameObject[] gameplayControls;
    public GameObject[] useControls;
    /// <summary>
    /// Toggled as a whole with controlsEnabled, independently of the per-group states.
    /// </summary>
    public GameObject[] allControls;
    [Header("Values Set At Startup Time")]
    public Sprite currentHammerSprite;

    /// <summary>
    /// This is a value type held in fields and edited in place. Copying one into a local and
    /// changing it would leave the field untouched.
    /// </summary>
    struct ControlState
    {
        public bool showing;
        public bool forceHide;
        public bool enabled;
        public bool mapEnabled;

        /// <summary>
        /// Snapshot of forceHide that RestoreForceHide returns to. Handlers that hide controls only
        /// temporarily skip BackupForceHide, so the snapshot keeps the state from before.
        /// </summary>
        bool backupForceHide;

        public bool ShouldShow()
        {
            // For example, forceHide=false, enabled=true and mapEnabled=false gives false, so the
            // control stays hidden while its map is off.
            return !forceHide && enabled && mapEnabled;
        }

        public bool ShouldShowNoMap()
        {
            // Ignores mapEnabled. RefreshControls uses this to gate the use controls on the
            // gameplay group without requiring the gameplay map.
            return !forceHide && enabled;
        }

        public void BackupForceHide()
        {
            backupForceHide = forceHide;
        }

        public void RestoreForceHide()
        {
            forceHide = backupForceHide;
        }

        public override string ToString()
        {
            return "showing: " + showing + ", forceHide: " + forceHide + ", enabled: " + enabled + ", mapEnabled: " + mapEnabled + ", backupForceHide: " + backupForceHide;
        }
    }

    ControlState continueButtonControlState = new ControlState();
    ControlState skipButtonControlState = new ControlState();
    ControlState backButtonControlState = new ControlState();
    ControlState gameplayControlState = new ControlState();
    ControlState useControlState = new ControlState();

    /// <summary>
    /// Toggled by OnInventoryRequested: the first request hides controls and sets it, and the next
    /// one only clears it.
    /// </summary>
    bool isInventoryOpen = false;

    /// <summary>
    /// True while touch input is the active mode. It decides whether allControls are active at all.
    /// </summary>
    bool controlsEnabled = false;
    /// <summary>
    /// Unscaled ReInput time at which touch mode was last switched on. GetLastActiveController
    /// compares against it.
    /// </summary>
    float lastTouchTimeS = 0;
    /// <summary>
    /// Entity IDs of the touch sensors the player is currently inside, without duplicates. Only
    /// listed IDs can hide the use controls on exit.
    /// </summary>
    List<int> useControlEntityIDs = new List<int>();

    public PlayerController playerController;

    [Header("Equipped Stuff Images")]
    public Sprite nothingEquippedSprite;
    public Sprite noWeaponSprite;
    public Image weaponImage;
    public Image secondaryImage;
    public Image magicItemImage;

    /// <summary>
    /// Last value pushed to allControls, so RefreshControls touches them only when controlsEnabled
    /// changes or is forced.
    /// </summary>
    private bool allControlsShowing;

    /// <summary>
    /// Extra gate on the back button on top of its ControlState.
    /// </summary>
    private bool backButtonEnabled;

    /// <summary>
    /// Prefers the last active controller when it is not a mouse and is either custom or was used
    /// after touch mode began. For example, with a joystick last used at 10s and touch at 12s, the
    /// joystick is passed over. The first custom controller is returned if one exists; otherwise
    /// the last active controller is returned, mouse or null included.
    /// </summary>
    public Rewired.Controller GetLastActiveController(Player player)
    {
        if (player == null)
        {
            return null;
        }

        var activeController = player.controllers.GetLastActiveController();
        if (activeController != null && activeController.type != ControllerType.Mouse)
        {
            if (activeController.type == ControllerType.Custom || activeController.GetLastTimeActive() > lastTouchTimeS)
            {
                return activeController;
            }
        }

        if (player.controllers.customControllerCount > 0)
        {
            return player.controllers.CustomControllers[0];
        }

        return activeController;
    }

    /// <summary>
    /// Recomputes each group's mapEnabled from the player's maps, then refreshes.
    /// </summary>
    public void RefreshControllerMaps(PlayerController playerController)
    {
        bool isUimapActive = false;
        bool isGameplayMapActive = false;
        bool isUseMapActive = false;
        bool isCutsceneMapActive = false;

        // Category IDs are looked up by name, so the names must match the ReInput map category
        // names exactly.
        int gameplayMapId = ReInput.mapping.GetMapCategoryId("Zaldezo Map");
        int uiMapId = ReInput.mapping.GetMapCategoryId("UI Map");
        int dialogueMapId = ReInput.mapping.GetMapCategoryId("Dialogue Map");
        int cutsceneMapId = ReInput.mapping.GetMapCategoryId("Cutscene Map");

        foreach (ControllerMap controllerMap in playerController.PlayerInput.controllers.maps.GetAllMaps())
        {
            // Only maps of custom controllers count. The flags are OR-ed, so one enabled map in a
            // category is enough.
            if (controllerMap.controllerType == ControllerType.Custom)
            {
                if (controllerMap.categoryId == gameplayMapId)
                {
                    isGameplayMapActive |= controllerMap.enabled;
                    // The gameplay category drives both the gameplay and the use groups.
                    isUseMapActive |= controllerMap.enabled;
                }
                else if (controllerMap.categoryId == uiMapId)
                {
                    isUimapActive |= controllerMap.enabled;
                }
                else if (controllerMap.categoryId == dialogueMapId)
                {
                    // UI and dialogue maps both count as UI, so either one enables continue, skip
                    // and back.
                    isUimapActive |= controllerMap.enabled;
                }
                else if (controllerMap.categoryId == cutsceneMapId)
                {
                    isCutsceneMapActive |= controllerMap.enabled;
                }
            }
        }

        continueButtonControlState.mapEnabled = isUimapActive;
        // Skip also stays available during cutscenes, unlike continue and back.
        skipButtonControlState.mapEnabled = isUimapActive || isCutsceneMapActive;
        backButtonControlState.mapEnabled = isUimapActive;

        gameplayControlState.mapEnabled = isGameplayMapActive;
        useControlState.mapEnabled = isUseMapActive;

        RefreshControls();
    }

    void Awake()
    {
        // When the parent holds a Canvas, the whole parent is destroyed and the method returns
        // before any state or callback is set up.
        Transform parent = transform.parent;
        if (parent != null && parent.GetComponent<Canvas>() != null)
        {
            Destroy(parent.gameObject);
            return;
        }

        // Only the first instance registers itself and removes the mouse maps. Later instances
        // still initialize below.
        if (TouchControllerManager.instance == null)
        {
            TouchControllerManager.instance = this;

            DisableMouseMaps();
        }

        // Maps start as enabled, so until RefreshControllerMaps runs only forceHide and enabled
        // decide visibility.
        continueButtonControlState.mapEnabled = true;
        skipButtonControlState.mapEnabled = true;
        backButtonControlState.mapEnabled = true;

        gameplayControlState.mapEnabled = true;
        useControlState.mapEnabled = true;

        // Forced so every control gets an explicit state even though each showing flag starts
        // equal to the computed value.
        RefreshControls(true);

        // Handlers are converted to delegates once here, so Update passes the same instances each
        // frame instead of converting the method groups on every call.
        OnStartTransitionToNewScene_callback = OnStartTransitionToNewScene;
        OnSecondaryWeaponChanged_callback = OnSecondaryWeaponChanged;
        OnHammerReturned_callback = OnHammerReturned;
        OnHammerReleased_callback = OnHammerReleased;
        OnHammerChanged_callback = OnHammerChanged;
        OnMagicItemChanged_callback = OnMagicItemChanged;
        OnSensorEnter_callback = OnSensorEnter;
        OnSensorExit_callback = OnSensorExit;
        OnPlayerDeath_callback = OnPlayerDeath;
        OnHideGameplayUI_callback = OnHideGameplayUI;
        OnShowGameplayUI_callback = OnShowGameplayUI;
        OnDialogueUIHidden_callback = OnDialogueUIHidden;
        OnDialogueUIShown_callback = OnDialogueUIShown;
        OnNewPlayerSpawned_callback = OnNewPlayerSpawned;
        HandleGameplayStart_callback = HandleGameplayStart;
        OnAddMenu_callback = OnAddMenu;
        OnRemoveMenu_callback = OnRemoveMenu;
        OnInventoryRequested_callback = OnInventoryRequested;
        OnCraftingOpen_callback = OnCraftingOpen;
        OnCraftingDone_callback = OnCraftingDone;
        OnGiftStarted_callback = OnGiftStarted;
    }

    void Update()
    {
        if (controlsEnabled == false)
        {
            // Touch mode turns on for any touch, a left mouse press or a custom controller. Only a
            // joystick turns it off; keyboard use changes nothing.
            if (Input.touches.Length > 0 || Input.GetMouseButtonDown(0) 
                || (playerController != null && playerController.GetLastActiveController().type == ControllerType.Custom))
            {
                // Stamped so GetLastActiveController treats controllers used before this moment as
                // stale.
                lastTouchTimeS = ReInput.time.unscaledTime;
                controlsEnabled = true;
                RefreshControls();
            }
        }
        else if (controlsEnabled == true)
        {
            if (playerController != null && playerController.GetLastActiveController().type == ControllerType.Joystick)
            {
                controlsEnabled = false;
                RefreshControls();
            }
        }

        // Events are pumped only while Globals.Instance exists, so none are handled before it is
        // created.
        if (Globals.Instance != null)
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartTransitionToNewScene, "TouchController", OnStartTransitionToNewScene_callback);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.SecondaryWeaponChanged, "TouchController", OnSecondaryWeaponChanged_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HammerReturned, "TouchController", OnHammerReturned_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HammerReleased, "TouchController", OnHammerReleased_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HammerChanged, "TouchController", OnHammerChanged_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.MagicItemChanged, "TouchController", OnMagicItemChanged_callback);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.TouchSensorEnter, "TouchController", OnSensorEnter_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.TouchSensorEnter, "TouchController", OnSensorEnter_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.TouchSensorExit, "TouchController", OnSensorExit_callback);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerDied, "TouchController", OnPlayerDeath_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideGameplayUI, "TouchController", OnHideGameplayUI_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowGameplayUI, "TouchController", OnShowGameplayUI_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideCutsceneGameplayUI, "TouchController", OnShowGameplayUI_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.DialogueUIWasHidden, "TouchController", OnDialogueUIHidden_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartDialogueConversation, "TouchController", OnDialogueUIShown_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned, "TouchController", OnNewPlayerSpawned_callback);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GameplayStart, "TouchController", HandleGameplayStart_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.AddMenu, "TouchController", OnAddMenu_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RemoveMenu, "TouchController", OnRemoveMenu_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.OpenOrCloseInventoryUI, "TouchController", OnInventoryRequested_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CraftWeapon, "TouchController", OnCraftingOpen_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CraftingDone, "TouchController", OnCraftingDone_callback);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GiftProcessStarted, "TouchController", OnGiftStarted_callback);
        }
    }

    /// <summary>
    /// allControls change only when the mode changes, unless forced. The group switches below each
    /// skip their work when their showing flag already matches.
    /// </summary>
    void RefreshControls(bool force = false)
    {
        if (force || allControlsShowing != controlsEnabled)
        {
            allControlsShowing = controlsEnabled;
            foreach (var control in allControls)
            {
                control.SetActive(allControlsShowing);
            }
        }

        SwitchDialogueControls(
            continueButtonControlState.ShouldShow(),
            skipButtonControlState.ShouldShow(),
            backButtonControlState.ShouldShow() && backButtonEnabled,
            force
        );

        SwitchGameplayControls(gameplayControlState.ShouldShow(), force);
        // Use controls also need the gameplay group not force-hidden and enabled, though not its
        // map. For example, after OnHideGameplayUI the use buttons stay hidden even with a sensor
        // entered.
        SwitchUseControls(useControlState.ShouldShow() && gameplayControlState.ShouldShowNoMap(), force);
    }

    void OnStartTransitionToNewScene(DorvinoEventArgs eventArgs)
    {
        // Leaving the scene drops all tracked sensors, because exit events for them may never be
        // handled.
        useControlState.enabled = false;
        useControlEntityIDs.Clear();
    }

    void OnHideGiftUI(DorvinoEventArgs eventArgs)
    {
    }

    void OnGiftCanceled(DorvinoEventArgs eventArgs)
    {
    }

    /// <summary>
    /// Hides UI controls directly without updating their showing flags, so they come back only when
    /// a dialogue state changes or a refresh is forced.
    /// </summary>
    void OnGiftStarted(DorvinoEventArgs eventArgs)
    {
        foreach (var uiControl in UIControls)
        {
            SetControlVisibility(uiControl, false);
        }
    }

    /// <summary>
    /// Returns each group to the snapshot taken before OnAddMenu. A single call undoes any number
    /// of AddMenu calls, since those never overwrite the snapshot.
    /// </summary>
    public void OnRemoveMenu(DorvinoEventArgs eventArgs)
    {
        continueButtonControlState.RestoreForceHide();
        skipButtonControlState.RestoreForceHide();
        backButtonControlState.RestoreForceHide();

        gameplayControlState.RestoreForceHide();
        useControlState.RestoreForceHide();

        RefreshControls();
    }

    public void ShowSkipDialogueButton()
    {
        skipButtonControlState.enabled = true;
        skipButtonControlState.forceHide = false;
        // Backed up so a later menu or crafting close restores the shown state, not an older
        // hidden one.
        skipButtonControlState.BackupForceHide();
        RefreshControls();
    }

    public void HideSkipDialogueButton()
    {
        skipButtonControlState.enabled = false;
        skipButtonControlState.forceHide = true;
        skipButtonControlState.BackupForceHide();
        RefreshControls();
    }

    public void ShowDialogueBackButton()
    {
        // Refreshes only on an actual change.
        if (!backButtonEnabled)
        {
            backButtonEnabled = true;
            RefreshControls();
        }
    }

    public void HideDialogueBackButton()
    {
        if (backButtonEnabled)
        {
            backButtonEnabled = false;
            RefreshControls();
        }
    }

    void SetControlVisibility(GameObject control, bool active)
    {
        // Touch buttons stay active and are hidden through TouchButton.visible. Turning off
        // raycastTarget on the control and on all its child Images, inactive ones included, stops
        // hidden buttons from catching touches.
        var touchButton = control.GetComponent<TouchButton>();
        if (touchButton != null)
        {
            touchButton.gameObject.SetActive(true);
            touchButton.visible = active;

            var image = control.GetComponent<Image>();
            if (image != null)
            {
                image.raycastTarget = active;
            }

            var childImages = control.GetComponentsInChildren<Image>(true);
            if (childImages != null)
            {
                foreach (var childImage in childImages)
                {
                    childImage.raycastTarget = active;
                }
            }
        }
        else
        {
            // Controls without a TouchButton are simply activated or deactivated.
            control.SetActive(active);
        }
    }

    void SwitchGameplayControls(bool active, bool force = false)
    {
        // Skips the loop when nothing changed, unless forced.
        if (!force && gameplayControlState.showing == active)
        {
            return;
        }

        gameplayControlState.showing = active;

        foreach (var control in gameplayControls)
        {
            SetControlVisibility(control, active);
        }
    }

    /// <summary>
    /// Applies one visibility to every UI control, with no change check and no state update.
    /// </summary>
    void SwitchUIControls(bool active)
    {
        foreach (var control in UIControls)
        {
            SetControlVisibility(control, active);
        }
    }

    void SwitchDialogueControls(bool canContinue, bool canSkip, bool canGoBack, bool force = false)
    {
        // Returns early only if all three buttons are unchanged. Any single change re-applies the
        // whole UI set.
        if (!force 
            && continueButtonControlState.showing == canContinue
            && skipButtonControlState.showing == canSkip
            && backButtonControlState.showing == canGoBack)
        {
            return;
        }

        continueButtonControlState.showing = canContinue;
        skipButtonControlState.showing = canSkip;
        backButtonControlState.showing = canGoBack;

        foreach (var control in UIControls)
        {
            // The order matters: a name containing both "Continue" and "Back" is treated as
            // continue. UI controls matching none of the three substrings are always hidden here.
            if (control.name.Contains("Continue"))
            {
                SetControlVisibility(control, canContinue);
            }
            else if (control.name.Contains("Skip"))
            {
                SetControlVisibility(control, canSkip);
            }
            else if (control.name.Contains("Back"))
            {
                SetControlVisibility(control, canGoBack);
            }
            else
            {
                SetControlVisibility(control, false);
            }
        }
    }

    void SwitchUseControls(bool active, bool force = false)
    {
        // Same change check as the gameplay group.
        if (!force && useControlState.showing == active)
        {
            return;
        }

        useControlState.showing = active;

        foreach (var control in useControls)
        {
            SetControlVisibility(control, active);
        }
    }

    void OnSensorExit(DorvinoEventArgs eventArgs)
    {
        // Expects TouchSensorEventArgs. Exits from sensors that were never entered are ignored.
        TouchSensorEventArgs args = eventArgs as TouchSensorEventArgs;
        if (useControlEntityIDs.Contains(args.entityID))
        {
            useControlEntityIDs.Remove(args.entityID);
            // Hides the use controls on the first tracked exit even if other sensor IDs remain in
            // the list.
            useControlState.enabled = false;
            useControlState.forceHide = true;
            useControlState.BackupForceHide();           
            RefreshControls();
        }
    }

    /// <summary>
    /// Hides every group without a backup, so OnRemoveMenu can return to the pre-menu state.
    /// </summary>
    public void OnAddMenu(DorvinoEventArgs eventArgs)
    {
        continueButtonControlState.forceHide = true;
        skipButtonControlState.forceHide = true;
        backButtonControlState.forceHide = true;
      
        gameplayControlState.forceHide = true;
        useControlState.forceHide = true;
        
        RefreshControls();
    }

    void OnSensorEnter(DorvinoEventArgs eventArgs)
    {
        TouchSensorEventArgs args = eventArgs as TouchSensorEventArgs;
        // The contains check keeps each ID once, so a repeated enter does not need a matching
        // extra exit.
        if (!useControlEntityIDs.Contains(args.entityID))
        {
            useControlEntityIDs.Add(args.entityID);
        }
        useControlState.enabled = true;
        useControlState.forceHide = false;
        // Backed up so a menu opened and closed while in range restores the visible use controls.
        useControlState.BackupForceHide();      
        RefreshControls();
    }

    void OnDialogueUIShown(DorvinoEventArgs eventArgs)
    {
        // The conversation settings decide whether skip and back are offered.
        StartConversastionEventArgs args = eventArgs as StartConversastionEventArgs;

        continueButtonControlState.enabled = true;
        continueButtonControlState.forceHide = false;
        continueButtonControlState.BackupForceHide();

        skipButtonControlState.enabled = args.Settings.CanSkipConversation;
        skipButtonControlState.forceHide = false;
        skipButtonControlState.BackupForceHide();

        backButtonControlState.enabled = args.Settings.CanCancelConversation;
        backButtonControlState.forceHide = false;
        backButtonControlState.BackupForceHide();

        // Gameplay and use are hidden without a backup, so OnDialogueUIHidden restores what they
        // were before the dialogue.
        gameplayControlState.forceHide = true;
        useControlState.forceHide = true;

        RefreshControls();
    }

    void OnDialogueEnded(RaltenexDialogueResults dialogueResults, object tagData)
    {
        // The dialogue buttons are hidden and backed up, so a later menu close will not bring them
        // back.
        continueButtonControlState.forceHide = true;
        continueButtonControlState.BackupForceHide();

        skipButtonControlState.forceHide = true;
        skipButtonControlState.BackupForceHide();

        backButtonControlState.forceHide = true;
        backButtonControlState.BackupForceHide();

        gameplayControlState.RestoreForceHide();
        useControlState.RestoreForceHide();

        RefreshControls();
    }

    void ShowItemDisplay(DorvinoEventArgs eventArgs)
    {
    }

    void OnDialogueUIHidden(DorvinoEventArgs eventArgs)
    {        
        // Dialogue buttons stay hidden after later restores, while gameplay and use return to
        // their pre-dialogue snapshots.
        continueButtonControlState.forceHide = true;
        continueButtonControlState.BackupForceHide();

        skipButtonControlState.forceHide = true;
        skipButtonControlState.BackupForceHide();

        backButtonControlState.forceHide = true;
        backButtonControlState.BackupForceHide();

        gameplayControlState.RestoreForceHide();
        useControlState.RestoreForceHide();

        RefreshControls();
    }

    void OnShowGameplayUI(DorvinoEventArgs args)
    {
        gameplayControlState.enabled = true;
        gameplayControlState.forceHide = false;
        gameplayControlState.BackupForceHide();

        // Use is restored rather than cleared, so it shows again only if its last backup was
        // visible.
        useControlState.RestoreForceHide();

        RefreshControls();
    }

    void OnHideGameplayUI(DorvinoEventArgs eventArgs)
    {
        gameplayControlState.enabled = false;
        gameplayControlState.forceHide = true;
        gameplayControlState.BackupForceHide();

        // Not backed up, so OnShowGameplayUI's restore can reveal the use controls again.
        useControlState.forceHide = true;

        RefreshControls();
    }

    void OnInventoryRequested(DorvinoEventArgs eventArgs)
    {
        // Closing only clears the flag and changes no control state.
        if (isInventoryOpen)
        {
            isInventoryOpen = false;
        }
        else
        {
            // Hides all groups without a backup, like OnAddMenu.
            continueButtonControlState.forceHide = true;
            skipButtonControlState.forceHide = true;
            backButtonControlState.forceHide = true;

            gameplayControlState.forceHide = true;
            useControlState.forceHide = true;

            RefreshControls();

            isInventoryOpen = true;
        }
    }

    void RaltenexDialogueOptionConfirmed(DorvinoEventArgs eventArgs)
    {
    }

    void OnPlayerDeath(DorvinoEventArgs eventArgs)
    {
        // Every group is hidden and backed up, so later restores from menu or dialogue events keep
        // everything hidden.
        continueButtonControlState.forceHide = true;
        continueButtonControlState.BackupForceHide();

        skipButtonControlState.forceHide = true;
        skipButtonControlState.BackupForceHide();

        backButtonControlState.forceHide = true;
        backButtonControlState.BackupForceHide();

        gameplayControlState.enabled = false;
        gameplayControlState.forceHide = true;
        gameplayControlState.BackupForceHide();

        useControlState.enabled = false;
        useControlState.forceHide = true;
        useControlState.BackupForceHide();
        // Tracked sensors are dropped, so a sensor must be re-entered before use controls can
        // return.
        useControlEntityIDs.Clear();

        RefreshControls();
    }

    void OnCraftingOpen(DorvinoEventArgs eventArgs)
    {
        // Hides all groups without a backup. OnCraftingDone then restores the snapshots.
        continueButtonControlState.forceHide = true;
        skipButtonControlState.forceHide = true;
        backButtonControlState.forceHide = true;

        gameplayControlState.forceHide = true;
        useControlState.forceHide = true;

        RefreshControls();
    }

    void OnCraftingDone(DorvinoEventArgs eventArgs)
    {
        continueButtonControlState.RestoreForceHide();
        skipButtonControlState.RestoreForceHide();
        backButtonControlState.RestoreForceHide();

        gameplayControlState.RestoreForceHide();
        useControlState.RestoreForceHide();

        RefreshControls();
    }

    /// <summary>
    /// Lifts forceHide on gameplay and use and backs it up, but leaves enabled as it was. Use
    /// controls still need a sensor enter to be enabled.
    /// </summary>
    void HandleGameplayStart(DorvinoEventArgs eventArgs)
    {
        gameplayControlState.forceHide = false;
        gameplayControlState.BackupForceHide();

        useControlState.forceHide = false;
        useControlState.BackupForceHide();

        RefreshControls();
    }

    void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
    {
        // Expects PlayerRefEventArgs. It rebinds the player controller that Update checks for the
        // active controller type.
        PlayerRefEventArgs playerRefEventArgs = eventArgs as PlayerRefEventArgs;

        playerController = playerRefEventArgs.Player.GetComponent<PlayerController>();
        
        if (magicItemImage != null)
        {
            // The equipped magic item is an ID string that is resolved through the content item
            // table. An empty ID or a failed lookup shows nothingEquippedSprite.
            if (!String.IsNullOrEmpty(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem))
            {
                Item item = Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem);
                if (item)
                {
                    magicItemImage.sprite = item.UISprite;       
                }
                else
                {
                    magicItemImage.sprite = nothingEquippedSprite;
                }
            }
            else
            {
                magicItemImage.sprite = nothingEquippedSprite;
            }
        }

        if (weaponImage != null)
        {
            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer != null)
            {
                weaponImage.sprite = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.UISprite;
                // With no hammer equipped, currentHammerSprite keeps its previous value, even
                // though the image shows noWeaponSprite.
                currentHammerSprite = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer.UISprite;
            }
            else
            {
                weaponImage.sprite = noWeaponSprite;
            }
        }

        if (secondaryImage != null)
        {
            if (DorvinoGame.CurrentGame.Player.Inventory.EquippedTool != null)
            {
                secondaryImage.sprite = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool.UISprite;
            }
            else
            {
                secondaryImage.sprite = nothingEquippedSprite;
            }
        }
    }

    void OnMagicItemChanged(DorvinoEventArgs eventArgs)
    {

        // The sprite is resolved before the image check, so the item lookup runs even when no
        // magic item image is assigned.
        Sprite newSprite = nothingEquippedSprite;
        if (!String.IsNullOrEmpty(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem))
        {
            Item item = Globals.Content.Items.GetById(DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem);
            newSprite = item.UISprite;
        }
        
        if (magicItemImage != null)
        {
            magicItemImage.sprite = newSprite;     
        }
    }

    void OnHammerChanged(DorvinoEventArgs eventArgs)
    {
        // Expects WeaponChangedEventArgs. A null NewWeapon shows noWeaponSprite.
        WeaponChangedEventArgs args = eventArgs as WeaponChangedEventArgs;

        Sprite sprite = (args.NewWeapon != null) ? args.NewWeapon.UISprite : noWeaponSprite;

        // Stored even without a weaponImage, so a later return restores the right icon.
        currentHammerSprite = sprite;

        if (weaponImage != null)
        {
            weaponImage.sprite = sprite;
        }
    }

    void OnHammerReleased(DorvinoEventArgs eventArgs)
    {
        if (weaponImage != null)
        {
            // Blanks the icon until OnHammerReturned puts currentHammerSprite back.
            weaponImage.sprite = null;
        }
    }

    void OnHammerReturned(DorvinoEventArgs eventArgs)
    {
        if (weaponImage != null)
        {
            weaponImage.sprite = currentHammerSprite;
        }
    }

    void OnSecondaryWeaponChanged(DorvinoEventArgs eventArgs)
    {
        WeaponChangedEventArgs args = eventArgs as WeaponChangedEventArgs;
        
        // A null NewWeapon shows nothingEquippedSprite rather than the hammer's noWeaponSprite.
        Sprite sprite = (args.NewWeapon != null) ? args.NewWeapon.UISprite : nothingEquippedSprite;

        if (secondaryImage != null)
        {
            secondaryImage.sprite = sprite;
        }
    }

    /// <summary>
    /// Removes four named maps with the "ZaldezoMouseLayout" layout from every mouse controller of
    /// every player, so the mouse does not drive these categories.
    /// </summary>
    void DisableMouseMaps()
    {
        foreach (Player player in ReInput.players.Players)
        {
            foreach (var controller in player.controllers.Controllers)
            {
                if (controller.type == ControllerType.Mouse)
                {
                    player.controllers.maps.RemoveMap(ControllerType.Mouse, controller.id, "Zaldezo Map", "ZaldezoMouseLayout");
                    player.controllers.maps.RemoveMap(ControllerType.Mouse, controller.id, "UI Map", "ZaldezoMouseLayout");
                    player.controllers.maps.RemoveMap(ControllerType.Mouse, controller.id, "Dialogue Map", "ZaldezoMouseLayout");
                    player.controllers.maps.RemoveMap(ControllerType.Mouse, controller.id, "Zaldezo Pillar Map", "ZaldezoMouseLayout");
                }
            }
        }
    }

    /// <summary>
    /// Delegates assigned once in Awake and passed to the event bus from Update on every frame.
    /// </summary>
    DorvinoBusSystem.FrameEventCallback OnStartTransitionToNewScene_callback;

    DorvinoBusSystem.FrameEventCallback OnSecondaryWeaponChanged_callback;
    DorvinoBusSystem.FrameEventCallback OnHammerReturned_callback;
    DorvinoBusSystem.FrameEventCallback OnHammerReleased_callback;
    DorvinoBusSystem.FrameEventCallback OnHammerChanged_callback;
    DorvinoBusSystem.FrameEventCallback OnMagicItemChanged_callback;
    DorvinoBusSystem.FrameEventCallback OnSensorEnter_callback;
    DorvinoBusSystem.FrameEventCallback OnSensorExit_callback;
    DorvinoBusSystem.FrameEventCallback OnPlayerDeath_callback;
    DorvinoBusSystem.FrameEventCallback OnHideGameplayUI_callback;
    DorvinoBusSystem.FrameEventCallback OnShowGameplayUI_callback;
    DorvinoBusSystem.FrameEventCallback OnDialogueUIHidden_callback;
    DorvinoBusSystem.FrameEventCallback OnDialogueUIShown_callback;
    DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_callback;
    DorvinoBusSystem.FrameEventCallback HandleGameplayStart_callback;
    DorvinoBusSystem.FrameEventCallback OnAddMenu_callback;
    DorvinoBusSystem.FrameEventCallback OnRemoveMenu_callback;
    DorvinoBusSystem.FrameEventCallback OnInventoryRequested_callback;
    DorvinoBusSystem.FrameEventCallback OnCraftingOpen_callback;
    DorvinoBusSystem.FrameEventCallback OnCraftingDone_callback;
    DorvinoBusSystem.FrameEventCallback OnGiftStarted_callback;
}
