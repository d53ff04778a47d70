/*
 * Drives the salvage menu on top of the shared show/hide screen behaviour. When the menu is added
 * with crafting-request arguments, it resets the salvage controller for the requesting player and
 * hands it this manager. When the menu closes, it clears the post-processing effect and posts a
 * persistent event to hide the salvage UI. Each input pass waits out any delayed frames, needs a
 * player controller, and pauses while a disconnect prompt is open. It then shows the cursor only
 * for keyboard and closes the menu on the Menu or B button.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.ui;
using dorvino.code.engine.ui.menus;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;

public class UISalvageScreenManager : DorvinoShowHideScreenManager
{
    public UISalvageController UISalvageController;

    protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
    {
        base.OnMenuAdded(eventArgs);

        if (eventArgs is CraftingUIRequestedArgs args)
        {
            // The reset only happens for CraftingUIRequestedArgs; any other argument type opens
            // the base menu without preparing the salvage controller.
            UISalvageController.ResetSalvageScreen(args.PlayerController, this);
        }
    }

    protected override void OnMenuClosing()
    {
        base.OnMenuClosing();

        Globals.Instance.PostProcEffects.TransitionTo(PostProcType.None);

        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideSalvageUI);
    }

    protected override void ListenToUserInput()
    {
        // inputDelayedFrames is counted down by one per call, and input is ignored until it
        // reaches zero; a value of 2 skips the next two calls.
        if (inputDelayedFrames > 0)
        {
            inputDelayedFrames--;
            return;
        }

        if (playerController == null)
        {
            return;
        }

        // Wait until disconnect screen is canceled by the user
        if (UIControllerDisconnect.disconnectInProgress)
            return;

        var lastController = DorvinoInput.GetCurrentDorvinoController(playerController);

        // Hide mouse while user uses keyboard / gamepad
        Cursor.visible = lastController == SupportedController.Keyboard;

        // Closing is allowed for mouse/keyboard users at any time, but a gamepad user can only
        // close while focus is on the left panel, so Menu/B presses with right-side focus are left
        // to other handling.
        bool eitherControllerOrCursorVisibleLeftSide = !IsUsingController() || IsUsingController() && UISalvageController.CurrentFocusTarget == UISalvageController.FocusTarget.FocusTargetLeft;

        if (eitherControllerOrCursorVisibleLeftSide)
        {
            if (playerController.PlayerInput.GetButtonUp("Menu"))
            {
                CloseMenu();
            }

            if (playerController.PlayerInput.GetButtonUp("BButton"))
            {
                CloseMenu();
            }
        }
    }

    public bool IsUsingController()
    {
        // Any last active controller whose name is neither "Mouse" nor "Keyboard" counts as a
        // gamepad here.
        string lastController = playerController.GetLastActiveController().name;

        if (lastController == "Mouse" || lastController == "Keyboard")
        {
            return false;
        }

        return true;
    }
}
