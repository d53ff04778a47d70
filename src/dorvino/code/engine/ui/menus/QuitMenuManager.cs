/*
 * Binds the Yes button each time the quit menu is added, running the OnQuit callback carried by
 * the event arguments.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorvino.code.engine.ui.menus
{
    internal class QuitMenuManager : DorvinoShowHideScreenManager
    {
        public Button Yes;

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);

            QuitMenuRequestedArgs args = eventArgs as QuitMenuRequestedArgs;
            // Old listeners are removed first, so reopening the menu leaves one quit handler on
            // the button.
            Yes.onClick.RemoveAllListeners();
            Yes.onClick.AddListener(args.OnQuit);
        }
    }
}
