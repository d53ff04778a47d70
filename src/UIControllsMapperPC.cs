/*
 * Shows a screen where each of twelve layout cells stands for one game action and displays the
 * keyboard or mouse binding found for it in the Rewired maps of player 0. Clicking a cell shows a
 * press-any-key panel, works out which map holds the cell's current binding and, after a short
 * delay, starts two Rewired InputMappers, one on the keyboard map and one on the mouse map, both
 * listening for the same action. The mapper callbacks stop both listeners, delete bindings that
 * would collide or be left behind, post a remapping event and re-resolve every cell. Closing is
 * refused while any cell has no binding; otherwise the bindings are saved to the user data store.
 * A separate reset path loads the default keyboard and mouse maps.
 */
using I2.Loc;
using Rewired;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.ui.menus;
using dorvino.code.game;
using dorvino.code.game.enums;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using Random = System.Random;

// Lets the player remap keyboard and mouse inputs at runtime.
public class UIControllsMapperPC : DorvinoShowHideScreenManager
{
    public ControllerAwarePrompt ClosePrompt;
    public ControllerAwarePrompt ResetDefaults;
    /// <summary>
    /// Single message line of the screen: it shows the select-action prompt and the unavailable-key
    /// and assign-all warnings, and is blanked with a one-space term when a remap starts or
    /// completes.
    /// </summary>
    public Localize WarningTextLoc;
    public UINavigationController ActionsNavigationsController;

    /// <summary>
    /// Panel shown while the mappers listen; for that time the actions navigation controller is
    /// disabled, and DismissPressAnyKeyScreen turns both back.
    /// </summary>
    public GameObject PressAnyKey;
    public KeysResetToDefaultsManager KeysResetToDefaultsManager;

    #region Layout elements
    public UINavigationElementLayoutMap NavigationElementUp;
    public UINavigationElementLayoutMap NavigationElementDown;
    public UINavigationElementLayoutMap NavigationElementLeft;
    public UINavigationElementLayoutMap NavigationElementRight;
    public UINavigationElementLayoutMap NavigationElementAttack;
    public UINavigationElementLayoutMap NavigationElementThrow;
    public UINavigationElementLayoutMap NavigationElementMagic;
    public UINavigationElementLayoutMap NavigationElementDodge;
    public UINavigationElementLayoutMap NavigationElementMiniMap;
    public UINavigationElementLayoutMap NavigationElementQuickMenuMap;
    public UINavigationElementLayoutMap NavigationElementTool;
    public UINavigationElementLayoutMap NavigationElementUse;
    #endregion

    #region Categories
    /// <summary>
    /// Rewired category and layout names. SearchForActionForCell tries the four keyboard categories
    /// in the order declared here, then the mouse under the first category.
    /// </summary>
    private const string categoryZaldezoMap = "Zaldezo Map";
    private const string keyboardBasicLayout = "ZaldezoKeyboardLayout";
    private const string mouseBasicLayout = "ZaldezoMouseLayout";

    private const string categoryZaldezoMovement = "Zaldezo Movement Map";

    private const string categoryQuickMenu = "Quick Menu Map";

    private const string categoryZaldezoPause = "UI Map";
    #endregion

    private const string CustomControllsXML = "rewired_custom_controlls";

    private ControllerType controllerTypeKeyboard = ControllerType.Keyboard;
    private ControllerType controllerTypeMouse = ControllerType.Mouse;
    /// <summary>
    /// Not assigned in this class, so it stays 0 and both controller properties ask Rewired for
    /// controller 0.
    /// </summary>
    private int selectedControllerId;

    /// <summary>
    /// Written by OnCellClicked and read by OnInputMapped: the map and element id of the binding
    /// that is being replaced.
    /// </summary>
    private TargetMapping _replaceTargetMapping;
    /// <summary>
    /// Set only in OnMenuAdded, and CloseScreen calls it, so the screen must have been opened with
    /// LayoutRemappingArgs before it can close.
    /// </summary>
    private ControllerButtonsManager ParentButtonsManager;

    // The maps to use. This can be any Controller Map you've created in the Rewired Input Manager.
    ControllerMap basicKeyboardControllerMap;
    ControllerMap movementKeyboardControllerMap;
    ControllerMap quickMenuKeyboardControllerMap;
    ControllerMap mouseControllerMap;
    ControllerMap UIControllerMap;

    // A reference to the Rewired InputMapper used for remapping.
    private InputMapper inputMapper_keyboard = new InputMapper();
    private InputMapper inputMapper_mouse = new InputMapper();

    // Gets the Rewired Controller corresponding to the current keyboard controller type and id.
    private Controller controllerKeyboard
    {
        get { return player.controllers.GetController(controllerTypeKeyboard, selectedControllerId); }
    }

    private Controller controllerMouse
    {
        get { return player.controllers.GetController(controllerTypeMouse, selectedControllerId); }
    }

    // Gets the player this screen is focusing on
    private Player player
    {
        get
        {
            return ReInput.players.GetPlayer(0);
        }
    }

    /// <summary>
    /// Every cell shares the same four handlers and passes itself as the argument; of these, only
    /// OnCellClicked does any work.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        NavigationElementUp.OnCellClicked += OnCellClicked;
        NavigationElementUp.OnCellSelected += OnCellSelected;
        NavigationElementUp.OnCellDeselected += OnCellDeselected;
        NavigationElementUp.OnCellTriggered += OnCellTriggered;

        NavigationElementDown.OnCellClicked += OnCellClicked;
        NavigationElementDown.OnCellSelected += OnCellSelected;
        NavigationElementDown.OnCellDeselected += OnCellDeselected;
        NavigationElementDown.OnCellTriggered += OnCellTriggered;

        NavigationElementLeft.OnCellClicked += OnCellClicked;
        NavigationElementLeft.OnCellSelected += OnCellSelected;
        NavigationElementLeft.OnCellDeselected += OnCellDeselected;
        NavigationElementLeft.OnCellTriggered += OnCellTriggered;

        NavigationElementRight.OnCellClicked += OnCellClicked;
        NavigationElementRight.OnCellSelected += OnCellSelected;
        NavigationElementRight.OnCellDeselected += OnCellDeselected;
        NavigationElementRight.OnCellTriggered += OnCellTriggered;

        NavigationElementAttack.OnCellClicked += OnCellClicked;
        NavigationElementAttack.OnCellSelected += OnCellSelected;
        NavigationElementAttack.OnCellDeselected += OnCellDeselected;
        NavigationElementAttack.OnCellTriggered += OnCellTriggered;

        NavigationElementThrow.OnCellClicked += OnCellClicked;
        NavigationElementThrow.OnCellSelected += OnCellSelected;
        NavigationElementThrow.OnCellDeselected += OnCellDeselected;
        NavigationElementThrow.OnCellTriggered += OnCellTriggered;

        NavigationElementMagic.OnCellClicked += OnCellClicked;
        NavigationElementMagic.OnCellSelected += OnCellSelected;
        NavigationElementMagic.OnCellDeselected += OnCellDeselected;
        NavigationElementMagic.OnCellTriggered += OnCellTriggered;

        NavigationElementDodge.OnCellClicked += OnCellClicked;
        NavigationElementDodge.OnCellSelected += OnCellSelected;
        NavigationElementDodge.OnCellDeselected += OnCellDeselected;
        NavigationElementDodge.OnCellTriggered += OnCellTriggered;

        NavigationElementMiniMap.OnCellClicked += OnCellClicked;
        NavigationElementMiniMap.OnCellSelected += OnCellSelected;
        NavigationElementMiniMap.OnCellDeselected += OnCellDeselected;
        NavigationElementMiniMap.OnCellTriggered += OnCellTriggered;

        NavigationElementQuickMenuMap.OnCellClicked += OnCellClicked;
        NavigationElementQuickMenuMap.OnCellSelected += OnCellSelected;
        NavigationElementQuickMenuMap.OnCellDeselected += OnCellDeselected;
        NavigationElementQuickMenuMap.OnCellTriggered += OnCellTriggered;

        NavigationElementTool.OnCellClicked += OnCellClicked;
        NavigationElementTool.OnCellSelected += OnCellSelected;
        NavigationElementTool.OnCellDeselected += OnCellDeselected;
        NavigationElementTool.OnCellTriggered += OnCellTriggered;

        NavigationElementUse.OnCellClicked += OnCellClicked;
        NavigationElementUse.OnCellSelected += OnCellSelected;
        NavigationElementUse.OnCellDeselected += OnCellDeselected;
        NavigationElementUse.OnCellTriggered += OnCellTriggered;


        // Loads saved bindings from the Rewired user data store, when one is configured, before
        // any cell is resolved.
        Rewired.Interfaces.IUserDataStore dataStore = ReInput.userDataStore;
        if (dataStore != null) dataStore.Load();

        ClosePrompt.OnUserAction += OnMenuClose;
        ResetDefaults.OnUserAction += OnResetDefaults;
    }
    /// <summary>
    /// Unsubscribes only the two prompt handlers; the cell handlers added in OnStart stay attached.
    /// </summary>
    private void Destroy()
    {
        ClosePrompt.OnUserAction -= OnMenuClose;
        ResetDefaults.OnUserAction -= OnResetDefaults;
    }

    /// <summary>
    /// Only LayoutRemappingArgs configure the screen; any other args leave the cells, the reset
    /// manager and the parent manager as they were.
    /// </summary>
    protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
    {
        base.OnMenuAdded(eventArgs);
        if (eventArgs is LayoutRemappingArgs)
        {
            LayoutRemappingArgs args = (LayoutRemappingArgs)eventArgs;
            ParentButtonsManager = args.ControllerButtonsManager;
            WarningTextLoc.SetTerm(LocalizedStrings.GetString("Remapping.Action.SelectAction", false, 0));
            KeysResetToDefaultsManager.ResetMenu(args.PlayerController, this);
            RefreshControlls();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Releasing the Menu button still goes through CloseScreen, which keeps the screen open
        // while an action is unbound.
        if(ScreenCanBeClosedByUser)
            if (playerController != null && playerController.PlayerInput.GetButtonUp("Menu"))
            {
                CloseScreen();
                return;
            }
    }
    /// <summary>
    /// Re-resolves every cell from the current maps. Call it after any change to the maps, so no
    /// cell keeps an element map that was deleted or replaced.
    /// </summary>
    public void RefreshControlls()
    {
        SearchForActionForCell(NavigationElementUp);
        SearchForActionForCell(NavigationElementDown);
        SearchForActionForCell(NavigationElementLeft);
        SearchForActionForCell(NavigationElementRight);
        SearchForActionForCell(NavigationElementAttack);
        SearchForActionForCell(NavigationElementThrow);
        SearchForActionForCell(NavigationElementMagic);
        SearchForActionForCell(NavigationElementDodge);
        SearchForActionForCell(NavigationElementMiniMap);
        SearchForActionForCell(NavigationElementQuickMenuMap);
        SearchForActionForCell(NavigationElementTool);
        SearchForActionForCell(NavigationElementUse);
    }

    /// <summary>
    /// Returns whether the cell's action has a binding. The first category that yields a match
    /// wins, so an action bound in both the Zaldezo Map and the Movement map is shown with its
    /// Zaldezo Map binding. When nothing matches, the cell keeps whatever it held before.
    /// </summary>
    public bool SearchForActionForCell(UINavigationElementLayoutMap cell)
    {
        bool keyboardFound = AssignAction(cell, controllerKeyboard, categoryZaldezoMap, keyboardBasicLayout);
        
        if(!keyboardFound)
        {
            keyboardFound = AssignAction(cell, controllerKeyboard, categoryZaldezoMovement, keyboardBasicLayout);  
        }

        if(!keyboardFound)
        {
            keyboardFound = AssignAction(cell, controllerKeyboard, categoryQuickMenu, keyboardBasicLayout);
        }

        if(!keyboardFound)
        {
            keyboardFound = AssignAction(cell, controllerKeyboard, categoryZaldezoPause, keyboardBasicLayout);
        }

        if(!keyboardFound)
        {
            keyboardFound = AssignAction(cell, controllerMouse, categoryZaldezoMap, mouseBasicLayout);
        }
        
        
        return keyboardFound;
    }

    /// <summary>
    /// Looks up the map for this controller, category and layout and walks the element maps bound
    /// to the cell's action. Only an element whose axis contribution equals the cell's pole counts:
    /// two cells for the positive and negative sides of one axis action each pick their own
    /// element. The first match is stored on the cell.
    /// </summary>
    private bool AssignAction(UINavigationElementLayoutMap cell, Controller controller, string category, string layout)
    {

        ControllerMap map = player.controllers.maps.GetMap(controller.type, controller.id, category, layout);
        foreach (var elem in map.ElementMapsWithAction(cell.ActionName))
        {
            if (elem.axisContribution == cell.AxisContribution)
            {
                cell.ActionElementMap = elem;
                cell.ControllerMap = map;
                cell.ActionElementMapId = elem.id;
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// The mappers are only started after 0.1 s, so input made before then, such as the click that
    /// opened the prompt, is not polled as the new binding. Both contexts use the same action id
    /// and the same element map id; the cell's pole picks the positive or negative axis range.
    /// </summary>
    System.Collections.IEnumerator StartListeningDelayed(ControllerMap keyboardMap, ControllerMap mouseMap, UINavigationElementLayoutMap cell)
    {
        yield return new WaitForSeconds(0.1f);
        inputMapper_keyboard.Start(new InputMapper.Context
        {
            actionId = cell.ActionElementMap.actionId,
            controllerMap = keyboardMap,
            actionRange = cell.AxisContribution == Pole.Positive ? AxisRange.Positive : AxisRange.Negative,
            actionElementMapToReplace = keyboardMap.GetElementMap(cell.ActionElementMapId)
        }); // start listening;
        inputMapper_mouse.Start(new InputMapper.Context
        {
            actionId = cell.ActionElementMap.actionId,
            controllerMap = mouseMap,
            actionRange = cell.AxisContribution == Pole.Positive ? AxisRange.Positive : AxisRange.Negative,
            actionElementMapToReplace = mouseMap.GetElementMap(cell.ActionElementMapId)
        });
    }

    void DismissPressAnyKeyScreen()
    {
        PressAnyKey.SetActive(false);
        ActionsNavigationsController.enabled = true;
    }

    /// <summary>
    /// After a binding is made, both mappers stop. If the new binding landed in a different map
    /// than the one being replaced, for example a mouse button for an action that was on the
    /// keyboard, the old element is deleted so the action is not left with two bindings.
    /// </summary>
    void OnInputMapped(InputMapper.InputMappedEventData data)
    {
        WarningTextLoc.SetTerm(" ");
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();
        if (_replaceTargetMapping.controllerMap != null)
            if (data.actionElementMap.controllerMap != _replaceTargetMapping.controllerMap)
                _replaceTargetMapping.controllerMap.DeleteElementMap(_replaceTargetMapping.actionElementMapId);

        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.KeyRemappingEvent, null);
        RefreshControlls();
    }
    /// <summary>
    /// Deletes each conflicting element map whose id matches a cell on the screen, then tells
    /// Rewired to replace, so the new input is assigned and the action that lost it shows up as
    /// unbound.
    /// </summary>
    void OnConflictFoundEvent(InputMapper.ConflictFoundEventData data)
    {
        if (data.conflicts == null || data.conflicts.Count == 0) return;
        for (int i = 0; i < data.conflicts.Count; i++)
        {
            foreach (UINavigationElementLayoutMap cell in ActionsNavigationsController.UIElements)
            {
                if (cell.ActionElementMapId == data.conflicts[i].elementMapId)
                {
                    var conflict = data.conflicts[i];
                    conflict.controllerMap.DeleteElementMap(data.conflicts[i].elementMapId);
                }
            }
        }
        data.responseCallback(InputMapper.ConflictResponse.Replace);
    }
    /// <summary>
    /// Each mapper raises this when it stops, so the dismiss can run twice; it only sets the same
    /// two states, so repeating it changes nothing.
    /// </summary>
    void OnStopped(InputMapper.StoppedEventData data)
    {
        Invoke("DismissPressAnyKeyScreen", 0.1f);
    }
    void OnCanceledEvent(InputMapper.CanceledEventData data)
    {
    }
    /// <summary>
    /// A timeout on one mapper stops the other too, so the panel never waits on a mapper that is
    /// still listening.
    /// </summary>
    void OnTimedOutEvent(InputMapper.TimedOutEventData data)
    {
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();
        Invoke("DismissPressAnyKeyScreen", 0.1f);
    }
    /// <summary>
    /// Hides the panel after the same 0.1 s delay; the mappers are not stopped here.
    /// </summary>
    void OnErrorEvent(InputMapper.ErrorEventData data)
    {
        Invoke("DismissPressAnyKeyScreen", 0.1f);
    }
    /// <summary>
    /// Escape, both Command keys and Tab cannot be bound: pressing one ends the whole remap session
    /// for both mappers with a warning instead of waiting for another key. Other keyboard keys and
    /// all mouse input pass.
    /// </summary>
    private bool OnIsElementAllowed(ControllerPollingInfo info)
    {
        if(info.controllerType == ControllerType.Keyboard)
        {
            if (info.keyboardKey == KeyCode.Escape ||
                info.keyboardKey == KeyCode.LeftCommand ||
                info.keyboardKey == KeyCode.RightCommand ||
                info.keyboardKey == KeyCode.Tab)
            {
                inputMapper_keyboard.Stop();
                inputMapper_mouse.Stop();
                WarningTextLoc.SetTerm("Remapping.Warning.KeyNotAvailable");
                return false;
            }

        }
        return true;
    }
    private void OnCellTriggered(UINavigationElementLayoutMap cell)
    {
        
    }

    /// <summary>
    /// Fetches all five maps for controller 0, finds the one holding the cell's current element id,
    /// records it as the target to clean up, and starts the delayed listening.
    /// </summary>
    private void OnCellClicked(UINavigationElementLayoutMap cell)
    {
        WarningTextLoc.SetTerm(" ");
        PressAnyKey.SetActive(true);
        ActionsNavigationsController.enabled = false;
        basicKeyboardControllerMap = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, categoryZaldezoMap, keyboardBasicLayout);
        movementKeyboardControllerMap = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, categoryZaldezoMovement, keyboardBasicLayout);
        quickMenuKeyboardControllerMap = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, categoryQuickMenu, keyboardBasicLayout);
        mouseControllerMap = player.controllers.maps.GetMap(ControllerType.Mouse, 0, categoryZaldezoMap, mouseBasicLayout);
        UIControllerMap = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, categoryZaldezoPause, keyboardBasicLayout);

        ControllerMap targeControlerMap;
        // Starting map for the keyboard mapper; it stays on the Zaldezo Map when the binding is
        // found only in the mouse or UI checks below.
        ControllerMap startingControlerMap = basicKeyboardControllerMap;//In case is mouse input
        if (basicKeyboardControllerMap.ContainsElementMap(cell.ActionElementMapId))
        {
            targeControlerMap = basicKeyboardControllerMap;
            startingControlerMap = basicKeyboardControllerMap;
        }
        else if (movementKeyboardControllerMap.ContainsElementMap(cell.ActionElementMapId))
        {
            targeControlerMap = movementKeyboardControllerMap;
            startingControlerMap = movementKeyboardControllerMap;
        }

        // This second chain runs regardless of the first, so its result decides the target map:
        // for example an element found in the Zaldezo Map but in none of these maps ends with the
        // target taken from cell.ControllerMap, while the starting map stays the Zaldezo Map.
        if (quickMenuKeyboardControllerMap.ContainsElementMap(cell.ActionElementMapId))
        {
            targeControlerMap = quickMenuKeyboardControllerMap;
            startingControlerMap = quickMenuKeyboardControllerMap;
        }
        else if (UIControllerMap.ContainsElementMap(cell.ActionElementMapId))
        {
            targeControlerMap = UIControllerMap;
            startingControlerMap = UIControllerMap;
        }
        else if (mouseControllerMap.ContainsElementMap(cell.ActionElementMapId))
        {
            targeControlerMap = mouseControllerMap;
        }
        else
            targeControlerMap = cell.ControllerMap;



        // Kept until OnInputMapped; a later click replaces it.
        _replaceTargetMapping = new TargetMapping
        {
            actionElementMapId = cell.ActionElementMapId,
            controllerMap = targeControlerMap
        };

        StartCoroutine(StartListeningDelayed(startingControlerMap, mouseControllerMap, cell));
    }
    private void OnCellSelected(UINavigationElementLayoutMap cell)
    {
    }

    private void OnCellDeselected(UINavigationElementLayoutMap cell)
    {

    }

    /// <summary>
    /// Returns without setting options or hooking any listener when Rewired is not yet ready, so in
    /// that case no mapper callback will run until the object is enabled again.
    /// </summary>
    private void OnEnable()
    {
        if (!ReInput.isReady) return; // can't get player yet

        // Setup the Input Mappers
        inputMapper_keyboard.options.timeout = 5;
        // The timeout is in seconds: a mapper that hears nothing for 5 s raises TimedOutEvent,
        // which stops both mappers. Mouse movement axes are ignored on both, so moving the mouse
        // is never taken as input.
        inputMapper_mouse.options.timeout = 5;
        inputMapper_mouse.options.allowButtonsOnFullAxisAssignment = false;
        inputMapper_mouse.options.ignoreMouseXAxis = true;
        inputMapper_mouse.options.ignoreMouseYAxis = true;

        inputMapper_mouse.options.checkForConflicts = true;
        // Set some options on the Input Manager
        inputMapper_keyboard.options.allowButtonsOnFullAxisAssignment = false;
        inputMapper_keyboard.options.ignoreMouseXAxis = true;
        inputMapper_keyboard.options.ignoreMouseYAxis = true;
        inputMapper_keyboard.options.checkForConflicts = true;
        // A modifier key such as Shift can be bound alone, without any hold time, but a key
        // pressed together with a modifier cannot be bound.
        inputMapper_keyboard.options.allowKeyboardModifierKeyAsPrimary = true;
        inputMapper_keyboard.options.allowKeyboardKeysWithModifiers = false;
        inputMapper_keyboard.options.holdDurationToMapKeyboardModifierKeyAsPrimary = 0;

        // Add this as a listener
        inputMapper_keyboard.InputMappedEvent += OnInputMapped;
        inputMapper_keyboard.StoppedEvent += OnStopped;
        inputMapper_keyboard.ConflictFoundEvent += OnConflictFoundEvent;
        inputMapper_keyboard.TimedOutEvent += OnTimedOutEvent;
        inputMapper_keyboard.ErrorEvent += OnErrorEvent;
        inputMapper_keyboard.CanceledEvent += OnCanceledEvent;
        // The same filter serves both mappers, so a blocked key stops both sessions.
        inputMapper_keyboard.options.isElementAllowedCallback = OnIsElementAllowed;


        inputMapper_mouse.InputMappedEvent += OnInputMapped;
        inputMapper_mouse.StoppedEvent += OnStopped;
        inputMapper_mouse.ConflictFoundEvent += OnConflictFoundEvent;
        inputMapper_mouse.TimedOutEvent += OnTimedOutEvent;
        inputMapper_mouse.ErrorEvent += OnErrorEvent;
        inputMapper_mouse.CanceledEvent += OnCanceledEvent;
        inputMapper_mouse.options.isElementAllowedCallback = OnIsElementAllowed;
    }

    /// <summary>
    /// Stopping and removing every listener here keeps the subscriptions added again in each
    /// OnEnable from stacking up.
    /// </summary>
    private void OnDisable()
    {
        // Stop listening
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();

        // Remove this as a listener
        inputMapper_keyboard.RemoveAllEventListeners();
        inputMapper_mouse.RemoveAllEventListeners();
    }

    /// <summary>
    /// The binding that OnInputMapped deletes when the new input is stored in another map.
    /// </summary>
    struct TargetMapping
    {
        public ControllerMap controllerMap;
        public int actionElementMapId;
    }

    /// <summary>
    /// AllActionsAreSet re-resolves the cells as it checks; if any action has no binding, the
    /// warning is shown and nothing is saved. Otherwise the bindings are saved before the parent
    /// updates its controls and the menu closes.
    /// </summary>
    public void CloseScreen()
    {
        if (!AllActionsAreSet())
        {
            WarningTextLoc.SetTerm("Remapping.Warning.AssginAllActions");
            
            return;
        }

        ReInput.userDataStore.Save();
        ParentButtonsManager.UpdateControlsForPC();
        CloseMenu();
    }

    public void OnMenuClose(ControllerAwarePrompt sender)
    {
        CloseScreen();
    }

    /// <summary>
    /// Hands control to the reset manager: the close and reset prompts and the navigation are
    /// turned off until CloseResetToDefaultsScreen turns them on again.
    /// </summary>
    public void OnResetDefaults(ControllerAwarePrompt sender)
    {
        ClosePrompt.enabled = false;
        ResetDefaults.enabled = false;
        ActionsNavigationsController.ResetNavigationData();
        ActionsNavigationsController.enabled = false;
        KeysResetToDefaultsManager.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same as choosing the reset prompt; the sender is not used by OnResetDefaults, so null is
    /// accepted.
    /// </summary>
    public void OnResetDefaultsClicked()
    {
        OnResetDefaults(null);
    }

    /// <summary>
    /// Loads the defaults first, then returns control to the remapping screen.
    /// </summary>
    public void ResetKeys()
    {
        LoadDefaults();
        CloseResetToDefaultsScreen();
    }

    public void CloseResetToDefaultsScreen()
    {
        ClosePrompt.enabled = true;
        ResetDefaults.enabled = true;
        ActionsNavigationsController.enabled = true;
        KeysResetToDefaultsManager.gameObject.SetActive(false);

    }

    /// <summary>
    /// Replaces the player's mouse and keyboard maps with their defaults, then refreshes the cells
    /// so they hold element maps from the newly loaded maps. Nothing is saved here; that happens on
    /// CloseScreen.
    /// </summary>
    private void LoadDefaults()
    {
        player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
        player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);

        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.KeyRemappingEvent, null);

        RefreshControlls();
    }

    /// <summary>
    /// Stops at the first cell with no binding, so the cells after it are not re-resolved by this
    /// call.
    /// </summary>
    bool AllActionsAreSet()
    {
        return 
            SearchForActionForCell(NavigationElementUp) &&
            SearchForActionForCell(NavigationElementDown) &&
            SearchForActionForCell(NavigationElementLeft) &&
            SearchForActionForCell(NavigationElementRight) &&
            SearchForActionForCell(NavigationElementAttack) &&
            SearchForActionForCell(NavigationElementThrow) &&
            SearchForActionForCell(NavigationElementMagic) &&
            SearchForActionForCell(NavigationElementDodge) &&
            SearchForActionForCell(NavigationElementMiniMap) &&
            SearchForActionForCell(NavigationElementQuickMenuMap) &&
            SearchForActionForCell(NavigationElementTool) &&
            SearchForActionForCell(NavigationElementUse);
    }
}
