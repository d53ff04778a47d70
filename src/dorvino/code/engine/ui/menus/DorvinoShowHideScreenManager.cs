/*
 * Ties one screen on the shared screen stack to bus events. OnStart registers Menu under MenuName
 * and makes its canvas render through the UI camera, and OnUpdate polls the add, remove and
 * silent-close events each frame. Visibility is set by the add and close paths and by the stack's
 * name-matched ScreenShown and ScreenHidden notifications. Input is read only while the screen is
 * visible, after a 10-frame delay that follows each show, and only once an add event has supplied
 * a player controller. Subclasses extend it through OnMenuAdded, OnMenuClosing,
 * OnUserPressedCancel and ListenToUserInput.
 */
using UnityEngine; 
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;
using dorvino.code.game.scriptableobjects.datatypes;

namespace dorvino.code.engine.ui.menus
{

    /// <summary>
    /// Opens and closes one screen, chosen by MenuName, in response to bus events AddMenu (add), RemoveMenu
    /// (remove) and SilentlyCloseAllMenus (silent remove), and closes it on Menu or B button presses.
    /// </summary>
    public class DorvinoShowHideScreenManager : DorvinoSceneManager
    {
        /// <summary>
        /// Needs a Canvas, which OnStart reconfigures before registering the screen with the stack.
        /// </summary>
        public ShowHideScreen Menu;

        /// <summary>
        /// Compared with each event's MenuName and with stack notifications, and mapped to a screen
        /// id through ScreenIds.GetScreen.
        /// </summary>
        [DorvinoProperty("dorvino.code.game.Strings+ScreenIds.Values")]
        public string MenuName;

        protected bool isVisible = false;
        protected PlayerController playerController;
        /// <summary>
        /// Frames left before input is read; reset to 10 on every show.
        /// </summary>
        protected int inputDelayedFrames;
        private bool cachedPlayerControllerState;
        /// <summary>
        /// Holds what TransitionTo returned in ChangePostEffects, for RestorePostEffects to
        /// reapply, so ChangePostEffects must be called first.
        /// </summary>
        private PostProcType cachedPostProcEffect;
        public bool ScreenCanBeClosedByUser = true;

        private DorvinoBusSystem.FrameEventCallback AddMenu_cb;
        private DorvinoBusSystem.FrameEventCallback RemoveMenu_cb;
        private DorvinoBusSystem.FrameEventCallback SilentlyRemoveMenus_cb;

        /// <summary>
        /// Places the canvas on the UI sorting layer at order 200 and subscribes to the stack's
        /// show and hide notifications. The callbacks are cached here so that one delegate each is
        /// reused every frame.
        /// </summary>
        protected override void OnStart()
        {
            AddMenu_cb = AddMenu;
            RemoveMenu_cb = RemoveMenu;
            SilentlyRemoveMenus_cb = SilentlyRemoveMenu;

            base.OnStart();
            var canvas = Menu.GetComponent<Canvas>();

            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = Globals.Instance.UICamera;
            canvas.sortingLayerName = "UI";
            canvas.sortingOrder = 200;
            DorvinoScreenManagement.ScreenManagementGlobals.ScreenStack.Register(
                DorvinoScreenManagement.ScreenIds.GetScreen(MenuName), Menu);

            // subscribe for events
            DorvinoScreenManagement.ScreenManagementGlobals.ScreenStack.ScreenShown += OnScreenShown;
            DorvinoScreenManagement.ScreenManagementGlobals.ScreenStack.ScreenHidden += OnScreenHidden;

        }

        /// <summary>
        /// Notifications for other screens are ignored. A show restarts the 10-frame input delay,
        /// even when the stack, not AddMenu, showed the screen.
        /// </summary>
        private void OnScreenShown(string screenName)
        {

            if(screenName != MenuName)
            {
                return;
            }

            isVisible = true;
            inputDelayedFrames = 10;
        }

        private void OnScreenHidden(string screenName)
        {
            if (screenName != MenuName)
            {
                return;
            }
            isVisible = false;

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.AddMenu, MenuName, AddMenu_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RemoveMenu, MenuName, RemoveMenu_cb);
            // The silent-remove handler does not check the menu name, so it closes this menu
            // whenever event SilentlyCloseAllMenus reaches it.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.SilentlyCloseAllMenus, MenuName, SilentlyRemoveMenus_cb);

            if (isVisible)
            {
                ListenToUserInput();
            }
        }

        /// <summary>
        /// The delay counts down before the controller check, so those frames pass even while no
        /// controller is set. Either a Menu or a BButton release calls the cancel path; a frame
        /// with both releases calls it twice.
        /// </summary>
        protected virtual void ListenToUserInput()
        {
            // wait some frames until activating input
            if (inputDelayedFrames > 0)
            {
                inputDelayedFrames--;
                return;
            }

            // no management possible until player controller is set
            if(playerController == null)
            {
                return;
            }

            // prevent input during disconnect UI
            if(UIControllerDisconnect.disconnectInProgress)
            {
                return;
            }

            // show cursor only if using keyboard
            SupportedController currentController = DorvinoInput.GetCurrentDorvinoController(playerController);
            Cursor.visible = currentController == SupportedController.Keyboard;

            // handle close by escape or cancel buttons
            if ( playerController.PlayerInput.GetButtonUp("Menu"))
            {
                OnUserPressedCancel();
            }

            if (playerController.PlayerInput.GetButtonUp(
                "BButton" ))
            {
                OnUserPressedCancel();
            }

        }

        /// <summary>
        /// Events for other menus are ignored. A null player controller is accepted: the screen
        /// still opens, but ListenToUserInput returns early, so the user cannot close it.
        /// </summary>
        private void AddMenu(DorvinoEventArgs eventArgs)
        {
            var e = eventArgs as UIRequestedEventArgs;
            if(e.MenuName!=MenuName){ return; }
            playerController = e.PlayerController;

            // clear pause from the addressed player start pressing because menu might be accessed through inventory hud that has no access to playerController
            if(playerController != null)
            {
                playerController.ClearSystemPause();
            }

            DorvinoScreenManagement.ScreenManagementGlobals.ScreenStack.Add(
                DorvinoScreenManagement.ScreenIds.GetScreen(MenuName), default(DorvinoScreenManagement.ScreenParams));
            isVisible = true;

            OnMenuAdded(eventArgs);
            inputDelayedFrames = 10;  // introduce a pause because we now share input with scenes, read ListenToUserInput

            UpdateNavigationControllers(playerController);
        }

        private void RemoveMenu(DorvinoEventArgs eventArgs)
        {
            var e = eventArgs as UIRequestedEventArgs;
            if (e.MenuName != MenuName) { return; }

            CloseMenu();
        }

        /// <summary>
        /// Closes without calling OnMenuClosing and sets post-processing to None instead.
        /// </summary>
        private void SilentlyRemoveMenu(DorvinoEventArgs eventArgs)
        {
            SilentlyCloseMenu();
        }

        protected virtual void OnUserPressedCancel()
        {
            if(ScreenCanBeClosedByUser)
            {
                CloseMenu();
            }
        }

        /// <summary>
        /// Shared by the normal close and the silent close.
        /// </summary>
        private void CloseMenuOperations()
        {
            isVisible = false;
            DorvinoScreenManagement.ScreenManagementGlobals.ScreenStack.Remove(
              DorvinoScreenManagement.ScreenIds.GetScreen(MenuName));
        }

        public void SilentlyCloseMenu()
        {
            CloseMenuOperations();
            Globals.Instance.PostProcEffects.TransitionTo(PostProcType.None);
        }

        /// <summary>
        /// Removes the screen from the stack, then runs the subclass hook.
        /// </summary>
        public void CloseMenu()
        {
            CloseMenuOperations();
            OnMenuClosing();
        }

        virtual protected void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            // GetComponents looks only at this GameObject, not at its children.
            Button[] buttons = gameObject.GetComponents<Button>();
            foreach (var button in buttons)
            {
                button.interactable = true; // because sometimes can be disabled while playing other screens
            }
        }

        virtual protected void OnMenuClosing()
        {

        }

        protected void ChangePostEffects(PostProcType postProcType)
        {
            cachedPostProcEffect = Globals.Instance.PostProcEffects.TransitionTo(postProcType);
        }

        protected void RestorePostEffects()
        {
            Globals.Instance.PostProcEffects.TransitionTo(cachedPostProcEffect);
        }

        /// <summary>
        /// Sets the controller on the given prompts, then on every ControllerAwarePrompt under this
        /// object, including inactive ones, so a prompt in both sets is updated twice. Each given
        /// object must carry a ControllerAwarePrompt.
        /// </summary>
        protected void UpdatePrompts(params GameObject [] prompts)
        {
            foreach (var prompt in prompts)
            {
                var target = prompt.GetComponent<ControllerAwarePrompt>();
                target.SetPlayerController(playerController, 0f);
            }

            // also interate on childs
            var all_controllers = GetComponentsInChildren<ControllerAwarePrompt>(true);
            if(all_controllers == null) {return; }

            foreach(var controller in all_controllers)
            {
                controller.SetPlayerController(playerController, 0f);
            }
        }

        /// <summary>
        /// Includes inactive children, so navigation controllers in hidden parts of the screen also
        /// get the new player.
        /// </summary>
        protected void UpdateNavigationControllers(PlayerController controller)
        {
            var navigation_controllers = GetComponentsInChildren<UINavigationController>(true);
            if(navigation_controllers == null) {return; }

            foreach(var navigationController in navigation_controllers)
            {
                navigationController.UpdatePlayerController(controller);
            }           
        }
    }
}
