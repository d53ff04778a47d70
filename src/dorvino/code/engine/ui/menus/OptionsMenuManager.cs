/*
 * Wires up an options screen: its back prompt is refreshed each time the menu is added, closing
 * may save settings data, and a controller-buttons action opens a separate layout menu.
 */
using UnityEngine;

namespace dorvino.code.engine.ui.menus
{
    internal class OptionsMenuManager : DorvinoShowHideScreenManager
    {
        GameObject closeAction;

        protected override void OnStart()
        {
            base.OnStart();

            // The path is relative to this object's transform, and calling .gameObject on a null
            // Find result throws.
            closeAction = transform.Find("options_menu_canvas/background/bottom_bar/back_indicator").gameObject;
        }

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);
            UpdatePrompts(closeAction);
        }

        protected override void OnMenuClosing()
        {
            base.OnMenuClosing();

            // Settings data is written here only when GetSettingsSaveEnabled returns false.
            if (!game.utils.DorvinoGame.MetaData.GetSettingsSaveEnabled())
            {
                game.utils.DorvinoGame.MetaData.SaveSettingsData(false, true);
            }
        }

        public void OnControllerButtonsPressed()
        {
            // Opens the layout menu for the same player controller this menu belongs to.
            game.utils.DorvinoEventsHelper.PostAddMenuEvent(playerController,
                "controller_button_layout_menu", null, false);
        }
    }
}
