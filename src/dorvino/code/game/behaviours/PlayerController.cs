/*
 * Turns one player's Rewired input into game actions each frame. Movement axes pass a dead zone
 * and a short decay into MovementData, button states are copied into InputData, and presses become
 * CombatMoveRequested self events or menu, minimap and quick-menu requests. GetReferences spawns
 * the in-world cursor and its trail and leaves the component disabled. SetPlayerIndex must bind
 * PlayerInput before updates run, because the input checks read it without a null check.
 * PushRewiredMap switches the live controller maps and starts counters that make OnUpdate skip
 * input for a few frames. The cursor shows only for keyboard play outside UI maps and targeting
 * mode.
 */
using Rewired;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using UnityEngine.EventSystems;
using System.Linq;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.user_data;
using DorvinoScreenManagement;
using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// This class reads player input; and verifies it against the current active screens
    /// </summary>
    [RequireComponent(typeof(InputData))]
    [RequireComponent(typeof(MovementData))]
    [RequireComponent(typeof(ZaldezoCombatMoves))]
    public class PlayerController : DorvinoBehaviour
    {

        private MovementData movementData;
        private ZaldezoCombatMoves combatMoves;
        private InputData inputData;

        //-------- Player layouts & IDs ------------
        public GameObject CursorPrefab;
        public GameObject CursorTrailPrefab;
        public Player PlayerInput;
        private int delayedFramesActions; // number of frames for which to delay the reset of certain actions after switching maps.
        private int delayedFramesPause; // number of frames for which to delay pause handling after switching maps.
        private int playerIndex;
        /// <summary>
        /// Stick magnitudes at or below this value count as no movement. Above it, the magnitude is
        /// remapped so that the dead-zone edge maps to 0 and full tilt maps to 1.
        /// </summary>
        public float DeadZone = 0.4f;
        /// <summary>
        /// Base of the decay that keeps the last direction alive after the stick returns to rest,
        /// applied once per sixtieth of a second. See CheckMovementInput for the worked timing.
        /// </summary>
        public float InputDirGravity = 0.75f;
        /// <summary>
        /// Last direction read above the dead zone, paired with the seconds elapsed since then.
        /// Both are reset together whenever new stick input arrives.
        /// </summary>
        private Vector2 inputDirCached;
        private float inputDirCacheTimeElapsedS;
        private CursorBehaviour cursor;
        private CursorTrail cursorTrail;
        public List<Transform> interactionPrompts = new List<Transform>();
        private bool isInUIMode;
        private bool isInFocusedPushMode; //a input "focused" push occurs on a specific target of the zaldezo crash knock back, for ex. he gets thrown at the mask only and not at the table with food. This is used only for when using the mouse/mouse cursor.
        public bool CanZaldezoUseMagic;
        public bool CanZaldezoUseTools;
        public bool IsNearPrompt;
        public string ActiveMap;
        private bool requestSystemPause = false;

        public int PlayerIndex => playerIndex;
        public override void GetReferences()
        {
            // A value of -1 means no pending delay. SetRewiredMap sets both counters to positive
            // counts.
            delayedFramesActions = -1;
            delayedFramesPause = -1;
            CanZaldezoUseMagic = true;
            CanZaldezoUseTools = true;
            IsNearPrompt = false;
            movementData = GetComponent<MovementData>();
            combatMoves = GetComponent<ZaldezoCombatMoves>();
            inputData = GetComponent<InputData>();
            inputData.LastButtonPressedId = 0;

            // The cursor and its trail become children of this object, and the trail is given both
            // this controller and the cursor. Both start hidden until TryEnableZaldezoCursor
            // decides otherwise.
            cursor = CursorPrefab.Spawn().GetComponent<CursorBehaviour>();
            cursor.gameObject.name = "cursor";
            cursor.transform.SetParent(transform);
            cursor.SetPlayerController(this);

            cursorTrail = CursorTrailPrefab.Spawn().GetComponent<CursorTrail>();
            cursorTrail.gameObject.name = "cursor_trail";
            cursorTrail.transform.SetParent(transform);
            cursorTrail.SetPlayerController(this);
            cursorTrail.SetCursor(cursor);

            DisableZaldezoCursor();

            // Disable ourselves until we are ready
            enabled = false;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.HammerReturned:
                    HammerReturnedHandler(eventArgs);
                    break;
                case DorvinoEvents.HammerReleased:
                    HammerReleasedHandler(eventArgs);
                    break;
                case DorvinoEvents.HammerChanged:
                    HammerChangedHandler(eventArgs);
                    break;
            }
        }

        private void HammerChangedHandler(DorvinoEventArgs eventArgs)
        {
            WeaponChangedEventArgs weaponArgs = eventArgs as WeaponChangedEventArgs;
        }

        /// <summary>
        /// Keeps the inventory's hand state in step with the hammer. That state gates Ranged
        /// requests in CheckCombatInput.
        /// </summary>
        private void HammerReleasedHandler(DorvinoEventArgs eventArgs)
        {
            DorvinoGame.CurrentGame.Player.Inventory.HammerRemoveFromHand();
        }

        private void HammerReturnedHandler(DorvinoEventArgs eventArgs)
        {
            DorvinoGame.CurrentGame.Player.Inventory.HammerReturnToHand();
        }

        public void SetPlayerIndex(int index)
        {
            playerIndex = index;
            // Index 0 selects the Rewired player named "Player0". The "Zaldezo Map" push below
            // also starts the post-switch frame delays.
            PlayerInput = ReInput.players.GetPlayer("Player" + playerIndex);
            ReInput.ControllerConnectedEvent += OnNewController;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;

            // Tell the player movement script who is he
            PushRewiredMap("Zaldezo Map");
        }

        private void OnNewController(ControllerStatusChangedEventArgs args)
        {
            PlayerInput.controllers.AddController(args.controllerType, args.controllerId, false); // add a new controller of the connected type
        }

        private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ControllerDisconnected);
        }

        //Look for real input
        //Check results depended on current active menu
        public override void OnUpdate()
        {
            // Right after a map switch the whole update, including cursor handling, is skipped for
            // two frames. The counter then stops at 0 and stays there until the next switch.
            if (delayedFramesActions > 0)
            {
                delayedFramesActions -= 1;
                return;
            }

            // While a controller disconnect is being handled, all input is ignored. If no screen
            // is open at that moment, the main menu is opened from gameplay.
            if (UIControllerDisconnect.disconnectInProgress)
            {
                if (ScreenManagementGlobals.ScreenStack.Count == 0) {
                    DorvinoGame.Director.DoMenuFromGameplay (this, "main_menu");
                }
                return;
            }
            //Player cannot do any other controls while we're dead
            if (!entity.IsDead)
            {
                CheckOpenUIInput();
                CheckGameplayInput();
            }

            // This is done here to make sure there's no last-frame inputs in the selected tool.
            // We don't want these.
            if (!isInUIMode && !isInFocusedPushMode)
            {
                // The Zaldezo cursor is enabled only outside UI maps and outside targeting mode,
                // where it must stay hidden.
                TryEnableZaldezoCursor();
                DisableMouseCursor();
            }

            // This runs after the cursor may have been enabled above, so the hidden-UI setting
            // wins and both the system cursor and the in-world cursor stay hidden.
            if (DorvinoGame.MetaData.Settings.IsUIHidden)
            {
                Cursor.visible = false;
                cursor.gameObject.SetActive(false);
            }
        }

        public void CheckGameplayInput()
        {
            // Movement is read first because TryUpdateFacingFromCursor depends on
            // UserInputDetected and may zero the direction set here. The buttons are saved before
            // the facing checks read them, and the combat request is posted only after facing is
            // updated.
            CheckMovementInput();
            SaveCombatInput();

            TryUpdateFacingFromCursor();
            CheckCombatInput();

        }

        public override void Reset()
        {
            base.Reset();

            DisableMouseCursor();
            DisableZaldezoCursor();

            requestSystemPause = false;
        }

        public override void Initialize()
        {
            base.Initialize();

            DisableMouseCursor();
            TryEnableZaldezoCursor();
        }

        /// <summary>
        /// Updates Zaldezo's direction of movement.
        /// </summary>
        private void TryUpdateFacingFromCursor()
        {
            // Mouse aiming applies only when the current controller is the keyboard. Other
            // controllers leave facing untouched here.
            SupportedController currentDorvinoController = DorvinoInput.GetCurrentDorvinoController(this);
            if (currentDorvinoController != SupportedController.Keyboard)
                return; // No mouse here.

            var isMovementPressed = inputData.UserInputDetected;
            var hasMeleeInput = inputData.MeleeIsPressed || inputData.MeleeIsUp || inputData.RangedIsPressed || inputData.RangedIsUp;
            var hasToolInput = inputData.SecondaryIsPressed || inputData.SecondaryIsUp;
            var hasItemInput = inputData.ItemIsPressed;

            var hasMeleeDown = inputData.MeleeIsDown || inputData.RangedIsDown;

            // These are the moves during which mouse aim may redirect the character while a melee,
            // ranged or secondary button is involved.
            var isSpecialMovePlaying = combatMoves.CurrentCombatMoveName == "ZaldezoRanged" || combatMoves.CurrentCombatMoveName == "ZaldezoSecondaryShield"
                                    || combatMoves.CurrentCombatMoveName == "Zaldezo Secondary Grappling Hook" || combatMoves.CurrentCombatMoveName == "ZaldezoSecondaryPickaxeThrow";

            var isWakeUpPlaying = combatMoves.CurrentCombatMoveName == "ZaldezoWakeUp";

            // Plain aiming happens only when no movement is detected and the wake-up move is not
            // playing. Example: pressing Melee while standing still turns the character toward the
            // cursor and clears the input direction. Pressing Melee while walking leaves facing
            // alone.
            bool shouldUpdateFacing = !isMovementPressed && !isWakeUpPlaying &&
                                      (hasMeleeDown || hasItemInput); // Always update facing if Melee is pressed or if the item is used.

            // Update facing if Melee is pressed or if Tool is pressed & we are on a special move
            bool hasModifierInput = hasMeleeInput || hasToolInput;
            bool shouldUpdateFacingWithDiagonal = hasModifierInput && isSpecialMovePlaying;

            if (shouldUpdateFacing)
            {
                UpdateIvansFacingFromCursor();
            }

            // Both branches can run in the same frame. This one requires a special move to be
            // playing but does not check movement or wake-up.
            if (shouldUpdateFacingWithDiagonal)
            {
                var equippedTool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;

                var isShieldHits = combatMoves.CurrentCombatMoveName == "ZaldezoSecondaryShield";
                // Directional input stays live only for the shield move with a tool whose ore id
                // is "ore_bronze". Any other special move, or a null tool or tool data, clears the
                // input direction.
                var isOnlyShieldInHands = equippedTool != null && equippedTool.Data != null && equippedTool.Data.OreId == "ore_bronze";
                bool shouldAllowDirectionalInputForShield = isShieldHits && isOnlyShieldInHands;

                UpdateIvansFacingFromCursor(shouldAllowDirectionalInputForShield);
            }
        }

        /// <summary>
        /// Updates Zaldezo facing based on the cursor, overriding directional input.
        /// </summary>
        /// <param name="shouldAllowDirectionalInpunt"></param>
        private void UpdateIvansFacingFromCursor(bool shouldAllowDirectionalInpunt = false)
        {
            Vector2 cursorPosition = cursor.GetCursorPosition();
            // This is the direction from the character to the cursor. If the cursor sits exactly
            // on the character, the result is the zero vector, because Unity normalizes very short
            // vectors to zero.
            Vector2 normalizedVectorToCursor = (cursorPosition - (Vector2) transform.position).normalized;
            movementData.ForceFacing(normalizedVectorToCursor);
            if (!shouldAllowDirectionalInpunt)
            {
                // Clearing the input direction lets cursor aim override stick or key direction for
                // this frame.
                movementData.InputDirection = Vector2.zero;
            }
        }

        private void DisableMouseCursor()
        {
            Cursor.visible = false;
        }


        private void DisableZaldezoCursor()
        {
            cursor.gameObject.SetActive(false);
        }

        private void TryEnableZaldezoCursor()
        {
            if (PlayerInput == null)
                return;

            SupportedController currentDorvinoController = DorvinoInput.GetCurrentDorvinoController(this);

            // Only the keyboard controller gets the in-world cursor. Switching to a joystick hides
            // it on the next update.
            bool shouldBeActive = currentDorvinoController == SupportedController.Keyboard;
            cursor.gameObject.SetActive(shouldBeActive);

            if (shouldBeActive)
                cursor.TryUpdateCursorPosition();
        }

        /// <summary>
        /// Enables or disables the cursor trail gameobject.
        /// </summary>
        /// <param name="enabled"></param>
        public void EnableCursorTrail(bool enabled)
        {
            cursorTrail.EnableTrail(enabled);
        }

        /// <summary>
        /// Sets the cursor trail's type.
        /// Should be managed by the CursorTrailSetOverrider.
        /// </summary>
        /// <param name="type"></param>
        public void SetCursorTrailType(CursorTrailType type)
        {
            cursorTrail.SetType(type);
        }

        /// <summary>
        /// Shortly hides regular mouse cursor and zaldezo cursor.
        /// </summary>
        public void GoToTargetingMode()
        {
            // While this flag is set, OnUpdate does not re-enable the cursor. RemoveTargetingMode
            // clears it.
            isInFocusedPushMode = true;
            DisableZaldezoCursor();
        }

        /// <summary>
        /// Removes the targeting mode hack at the end of knockback.
        /// </summary>
        public void RemoveTargetingMode()
        {
            isInFocusedPushMode = false;
            TryEnableZaldezoCursor();
        }

        public void ClearSystemPause()
        {
            requestSystemPause = false;
        }

        private void CheckMovementInput()
        {
            Vector2 inputRaw = new Vector2();
            inputRaw.x = PlayerInput.GetAxis("Move Horizontally");
            inputRaw.y = PlayerInput.GetAxis("Move Vertically");

            inputData.UserInputDetected = false;
            movementData.InputDirection = Vector2.zero;

            // Example with DeadZone 0.4: a raw magnitude of 0.7 becomes (0.7 - 0.4) / 0.6 = 0.5.
            // MovementData receives only the unit direction.
            if (inputRaw.magnitude > DeadZone)
            {
                inputRaw = inputRaw.normalized * (inputRaw.magnitude - DeadZone) / (1.0f - DeadZone);
                inputData.UserInputDetected = true;
                movementData.InputDirection = inputRaw.normalized;

                inputDirCached = inputRaw.normalized;
                inputDirCacheTimeElapsedS = 0.0f;
                // Any input above the dead zone asks the combat moves to cancel the current move,
                // on every frame the input is held.
                combatMoves.TryCancelCurrentMove();
            }
            else
            {
                // After release, the cached direction is kept until 1 - 0.75^(60·t) exceeds 0.9.
                // At 60 frames per second, eight frames give 1 - 0.75^8 ≈ 0.8999, so the direction
                // survives eight frames and is zeroed on the ninth. UserInputDetected stays true
                // during those frames.
                inputDirCacheTimeElapsedS += Time.deltaTime;
                float exponential = 1.0f - Mathf.Pow(InputDirGravity, inputDirCacheTimeElapsedS * 60.0f);
                if (exponential > 0.9f)
                {
                    movementData.InputDirection = Vector2.zero;
                }
                else
                {
                    inputData.UserInputDetected = true;
                    movementData.InputDirection = inputDirCached.normalized;
                }
            }
        }

        private void SaveCombatInput()
        {
            // Held, released and pressed states are stored every frame so that
            // TryUpdateFacingFromCursor and other InputData readers see this frame's buttons.
            inputData.MeleeIsPressed = PlayerInput.GetButton("Melee");
            inputData.MeleeIsUp = PlayerInput.GetButtonUp("Melee");
            inputData.MeleeIsDown = PlayerInput.GetButtonDown("Melee");

            inputData.RangedIsUp = PlayerInput.GetButtonUp("Ranged");
            inputData.RangedIsPressed = PlayerInput.GetButton("Ranged");
            inputData.RangedIsDown = PlayerInput.GetButtonDown("Ranged");

            inputData.ItemIsPressed = PlayerInput.GetButton("Item");

            inputData.SecondaryIsPressed = PlayerInput.GetButton("SecondaryAttack");
            inputData.SecondaryIsDown = PlayerInput.GetButtonDown("SecondaryAttack");
            inputData.SecondaryIsUp = PlayerInput.GetButtonUp("SecondaryAttack");

            // Block is always reported as not pressed.
            inputData.BlockIsPressed = false; 
        }

        private void CheckOpenUIInput()
        {
            // After a map switch, menu buttons are ignored for twenty frames. ResetDelayFrames
            // cancels this wait.
            if (delayedFramesPause > 0)
            {
                delayedFramesPause -= 1;
                return;
            }

            bool prevRequestSystemPause = requestSystemPause;
            requestSystemPause = false;

            //HANDLE UI INPUTS
            if (ScreenManagementGlobals.ScreenStack.Count > 0)
                return;

            // This point is reached only when no screen is on the stack. Menu, CharacterScreen and
            // Minimap act on release, while QuickMenu acts on press.
            if (PlayerInput.GetButtonUp("Menu") || prevRequestSystemPause)
            {
                DorvinoGame.Director.DoMenuFromGameplay(this, "main_menu");
            }
            if (PlayerInput.GetButtonUp("CharacterScreen") || PlayerInput.GetButtonUp("CharacterScreenMFi"))
            {
                if (!prevRequestSystemPause)
                {
                    // The character screen stays closed while the active combat move is
                    // "ZaldezoForge" or "ZaldezoForgeAnvil". With no active move, it opens.
                    var combatMove = GetComponent<CombatMoves>().ActiveCombatMove;
                    if (combatMove == null || 
                        (combatMove.Settings.Name != "ZaldezoForge" && 
                        combatMove.Settings.Name != "ZaldezoForgeAnvil"))
                        DorvinoGame.Director.DoMenuFromGameplay(this, "character_menu");
                } 
            }
            if (PlayerInput.GetButtonUp("Minimap") && !prevRequestSystemPause)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EnlargeMinimap);
            }
            if (PlayerInput.GetButtonDown("QuickMenu"))
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FavouritesMenuOpen, new FavouritesMenuEventArgs()
                {
                    PlayerController = this,
                    FavoritesScreenType = FavoritesScreenType.FavoritesScreenTypeSelectItem
                });
            }
        }

        private void NotifyMoveNotAvailable()
        {
            DorvinoEventsHelper.PostUISoundEvent(UISfx.LuckNotAvailable);
        }

        private void CheckCombatInput()
        {
            // The checks run in a fixed order, and each later match overwrites combatMove. With
            // several buttons pressed in one frame, precedence from highest is Item, Dodge,
            // Secondary, Ranged, then Melee.
            string combatMove = null;
            string weaponAttackMove = null;
            var hammerAttackWeapon = (Weapon)null;

            // moveLevel is never changed, so every request is sent with CombatMoveLevel 0.
            int moveLevel = 0;
            var inventory = DorvinoGame.CurrentGame.Player.Inventory;

            //Save input if is valid

            if (PlayerInput.GetButtonDown("Melee"))
            {
                combatMove = "Melee";
                hammerAttackWeapon = inventory.EquippedHammer;

            }

            // Zaldezo plays his normal ranged hits only when he is holding onto a hammer.
            if (PlayerInput.GetButtonDown("Ranged") && inventory.IsHammerInHand)
            {
                // IsHammerInHand follows the HammerReleased and HammerReturned self events handled
                // above. While the hammer is away, a Ranged press is ignored.
                combatMove = "Ranged";
                hammerAttackWeapon = inventory.EquippedHammer;
            }

            if (PlayerInput.GetButtonDown("SecondaryAttack"))
            {
                if (CanZaldezoUseTools)
                {
                    var equippedTool = inventory.EquippedTool;
                    if (equippedTool != null)
                    {
                        combatMove = "SecondaryAttack";
                        weaponAttackMove = equippedTool.Definition.CombatMoveName;
                        hammerAttackWeapon = equippedTool;

                        // Near a prompt, a secondary press with a tool produces no request. It
                        // also clears a Melee or Ranged request set earlier in the same frame.
                        if (IsNearPrompt) combatMove = null;
                    }
                }
                else
                {
                    // When CanZaldezoUseTools blocks tool use, the press only plays the
                    // not-available UI sound.
                    NotifyMoveNotAvailable();
                }
            }

            if (PlayerInput.GetButtonDown("Dodge"))
            {
                combatMove = "Dodge";
                
                // With a joystick, dodging is suppressed while near (in range of interaction) a prompt.
                var lastController = GetLastActiveController().type == ControllerType.Joystick;
                if (IsNearPrompt)
                {
                    if (lastController)
                    {
                        combatMove = null;
                    }
                    
                }
            }

            if (PlayerInput.GetButtonDown("Item") && !string.IsNullOrEmpty(inventory.EquippedMagicItem) )
            {
                // Items are usable when the world has no "magic_items_usage_disabled" flag or that
                // flag's state is "false". An unknown item id still sends an "Item" request, but
                // with a null move name.
                if (!DorvinoGame.CurrentGame.WorldFlags.HasFlag("magic_items_usage_disabled") || DorvinoGame.CurrentGame.WorldFlags.FlagHasState("magic_items_usage_disabled", "false"))
                {
                    // Run Check to see if the player can use magic.
                    if (CanZaldezoUseMagic)
                    {
                        combatMove = "Item";
                        var itemToConsume = Globals.Content.Items.GetById(inventory.EquippedMagicItem);
                        if (itemToConsume != null)
                        {
                            weaponAttackMove = itemToConsume.CombatMoveName;
                        }
                    }
                    else
                    {
                        NotifyMoveNotAvailable();
                    }
                }
            }

            if (combatMove != null)
            {
                // The counter grows with each request. PlayerSprint compares it to the value
                // captured at sprint start, so any new combat request ends a running sprint.
                inputData.LastButtonPressedId = inputData.LastButtonPressedId + 1;
                entity.PostSelfEvent(DorvinoEvents.CombatMoveRequested, new ZaldezoCombatMoveChangingEventArgs
                {
                    CombatMoveAction = combatMove,
                    CombatMoveName = weaponAttackMove,
                    CurrentMoveWeapon = hammerAttackWeapon,
                    CombatMoveLevel = moveLevel
                });
            }
        }

        public void PushRewiredMap(string name)
        {
            SetRewiredMap(name);
            // These four maps count as UI maps. They hide the in-world cursor, and SetRewiredMap
            // also stops movement for them.
            if (name == "UI Map" || name == "Dialogue Map" || name == "Cutscene Map" || name == "Quick Menu Map")
            {
                isInUIMode = true;
                DisableZaldezoCursor();
            }
            else
            {
                isInUIMode = false;
            }
        }

        private void SetRewiredMap(string name)
        {
            // disable all maps & specify new active ones

            IEnumerable<ControllerMap> allMaps = PlayerInput.controllers.maps.GetAllMaps();

            // Every map is switched off first, so only the maps added below are live afterwards.
            // UIControllerDisconnect is given the same list.
            foreach (ControllerMap map in allMaps)
            {
                map.enabled = false;
            }

            UIControllerDisconnect.ClearEnabledControllerMaps();
            // Examples: "Zaldezo Map" enables Zaldezo Pause, Zaldezo Movement, Quick Menu and
            // Zaldezo Map. "UI Map" enables Zaldezo Pause and UI Map. "Dialogue Map" enables only
            // itself.
            if (name != "Dialogue Map" && name != "Cutscene Map" && name != "Quick Menu Map")
            {
                AddRewiredMap("Zaldezo Pause Map");
                UIControllerDisconnect.AddEnabledControllerMap("Zaldezo Pause Map");
            }

            // Any map whose name contains "Zaldezo" also gets movement and quick-menu maps.
            if (name.Contains("Zaldezo"))
            {
                AddRewiredMap("Zaldezo Movement Map");
                UIControllerDisconnect.AddEnabledControllerMap("Zaldezo Movement Map");
                AddRewiredMap("Quick Menu Map");
                UIControllerDisconnect.AddEnabledControllerMap("Quick Menu Map");
            }

            AddRewiredMap(name);
            UIControllerDisconnect.AddEnabledControllerMap(name);

            ActiveMap = name;
            // Delay button actions and pause handling for a few frames so that we can stop movement explicitly.
            delayedFramesActions = 2;
            delayedFramesPause = 20;
            if (name == "UI Map" || name == "Dialogue Map" || name == "Cutscene Map" || name == "Quick Menu Map")
            {
                StopZaldezo();
            }
        }

        private void AddRewiredMap(string name)
        {
            // The same map category is enabled for keyboard, joystick, mouse and custom
            // controllers, each with its own layout name.
            PlayerInput.controllers.maps.SetMapsEnabled(true ,ControllerType.Keyboard, name, "ZaldezoKeyboardLayout");
            PlayerInput.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, name, "ZaldezoJoyLayout");
            PlayerInput.controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, name, "ZaldezoMouseLayout");
            PlayerInput.controllers.maps.SetMapsEnabled(true, ControllerType.Custom, name, "ZaldezoTouchLayout");
        }

        public Controller GetLastActiveController()
        {
            return PlayerInput.controllers.GetLastActiveController();
        }

        private void StopZaldezo()
        {
            movementData.StopMovement();
        }

        public void ResetDelayFrames()
        {
            // Only the pause delay is cleared; the action delay keeps counting down.
            delayedFramesPause = -1;
        }
    }
}
