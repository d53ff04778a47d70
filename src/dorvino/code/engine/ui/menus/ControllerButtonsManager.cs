/*
 * Drives a controls-reference menu. While it is visible it shows the single button-layout object
 * that matches the player's current controller type, and it offers the remap prompt only for
 * keyboard input. The layout is rebuilt only when the name of Rewired's last active controller
 * changes; that name is tracked in lastControllerName, which OnStart clears. Choosing the
 * edit-controls prompt, through its OnUserAction event or through OnEditControllsClicked, posts an
 * add-menu event for the remap layout menu when the controller is the keyboard, and does nothing
 * for the other controller types.
 */
using Rewired;
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus
{
    public class ControllerButtonsManager : DorvinoShowHideScreenManager
    {
      public GameObject actionClose;

      public ControllerAwarePrompt EditControlsPrompt;

      public GameObject DefaultLayout;
      public GameObject KeyboardLayout;
      public GameObject PS4Layout;
      public GameObject XboxLayout;
      public GameObject SwitchLayout;
      public GameObject AppleLayout;
      public GameObject XboxAppleLayout;
      public GameObject PS4AppleLayout;
      
      private UIControllsMapperPC PCManager;

      /// <summary>
      /// Holds the name of the controller that last caused a layout change; it stays empty until
      /// the first non-empty name is seen.
      /// </summary>
      private string lastControllerName;

        protected override void OnStart()
        {
            base.OnStart();

            lastControllerName = string.Empty;

            EditControlsPrompt.OnUserAction += OnEditControlls;
        }

        private void Destroy()
        {
            EditControlsPrompt.OnUserAction += OnEditControlls;
        }

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);

            UpdatePrompts(new GameObject[]
            {
                actionClose,
                EditControlsPrompt.gameObject
            });
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Nothing here runs while UIControllerDisconnect reports a disconnect in progress.
            if (UIControllerDisconnect.disconnectInProgress)
            {
                return;
            }

            if (isVisible)
            {
                CheckCurrentControllerType();

                CheckRemapControlsConditions();
            }
        }

        private void CheckRemapControlsConditions()
        {
            SupportedController curController = DorvinoInput.GetCurrentDorvinoController(playerController);
            // The remap prompt is shown only for SupportedController.Keyboard, the only case in
            // which OnEditControlls acts.
            EditControlsPrompt.gameObject.SetActive(curController == SupportedController.Keyboard);
        }

        private void CheckCurrentControllerType()
        {
            // When there is no last active controller, this returns early, which also skips the
            // Menu-button close below.
            var curController = playerController.GetLastActiveController();

            if (curController == null)
            {
                return;
            }

            if (this.lastControllerName != curController.name)
            {
                ChangeButtonsLayout(curController.name);
            }

            // Releasing the Menu button closes the screen only when ScreenCanBeClosedByUser is
            // set.
            if (ScreenCanBeClosedByUser && playerController.PlayerInput.GetButtonUp("Menu"))
            {
                CloseMenu();
            }
        }

        private void ChangeButtonsLayout(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // The name is stored before the switch so that later frames with the same controller
            // name do not rebuild the layout.
            lastControllerName = name;

            // The layout choice comes from DorvinoInput's controller type, not from the name; the
            // name only decides when to refresh.
            SupportedController curController = DorvinoInput.GetCurrentDorvinoController(playerController);

            // Every layout is turned off first and each switch branch turns on one, so a single
            // layout ends up active. ControllerApple and ControllerTouch share AppleLayout, and
            // any unlisted type falls to DefaultLayout.
            this.DefaultLayout.SetActive(false);
            this.KeyboardLayout.SetActive(false);
            this.XboxLayout.SetActive(false);
            this.XboxAppleLayout.SetActive(false);
            this.SwitchLayout.SetActive(false);
            this.AppleLayout.SetActive(false);
            this.PS4Layout.SetActive(false);
            this.PS4AppleLayout.SetActive(false);

            switch (curController)
            {
                case SupportedController.ControllerPS4:
                    this.PS4Layout.SetActive(true);
                    break;
                case SupportedController.ControllerXBOX:
                    this.XboxLayout.SetActive(true);
                    break;
                case SupportedController.Keyboard:
                    this.KeyboardLayout.SetActive(true);
                    break;
                // In C# the position of the default label does not affect matching; it is taken
                // only when no other case matches.
                default:
                    this.DefaultLayout.SetActive(true);
                    break;
                case SupportedController.ControllerSwitch:
                    this.SwitchLayout.SetActive(true);
                    break;
                case SupportedController.ControllerApple:
                case SupportedController.ControllerTouch:
                    this.AppleLayout.SetActive(true);
                    break;
            }
        }

        public void OnEditControllsClicked()
      {
        // Passes null as the sender; OnEditControlls never reads it.
        OnEditControlls(null);
      }

        public void OnEditControlls(ControllerAwarePrompt sender)
        {
            SupportedController curController = DorvinoInput.GetCurrentDorvinoController(playerController);

            switch (curController)
            {
                case SupportedController.ControllerPS4:
                    break;
                case SupportedController.ControllerXBOX:
                    break;
                case SupportedController.Keyboard:
                    // The args name the remap menu, mark it as not the first menu, and pass along
                    // this manager and the player controller.
                    var eventArgs = new LayoutRemappingArgs
                    {
                        MenuName = "ui_remap_buttons_layout_manager",
                        IsFirstMenu = false,
                        ControllerButtonsManager = this,
                        PlayerController = this.playerController
                    };

                    DorvinoEventsHelper.PostAddMenuEvent(this.playerController, "ui_remap_buttons_layout_manager", eventArgs);
                    break;
                default:
                    break;
                case SupportedController.ControllerSwitch:
                    break;
                case SupportedController.ControllerApple:
                    break;
                case SupportedController.ControllerTouch:
                    break;
            }
        }

        public void UpdateControlsForPC()
        {
            // Posts KeyRemappingEvent to the persistent event bus with no arguments.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.KeyRemappingEvent);
        }
    }
}
