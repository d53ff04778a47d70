/*
 * Runs a hints screen that shows no prompts and closes when the player releases the Menu button
 * while it is visible; it ignores input while UIControllerDisconnect reports a disconnect in
 * progress.
 */
using UnityEngine;
using dorvino.code.engine.ui;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus
{
    class HintsScreenManager : DorvinoShowHideScreenManager
    {
        private string lastControllerName;

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);

            // An empty array is passed, so this screen has no prompt objects.
            UpdatePrompts(new GameObject[]
            {
            });
        }
        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (UIControllerDisconnect.disconnectInProgress)
            {
                return;
            }

            if (isVisible)
            {
                if (playerController != null && playerController.PlayerInput.GetButtonUp("Menu"))
                {
                    CloseMenu();
                }
            }
        }
    }
}
