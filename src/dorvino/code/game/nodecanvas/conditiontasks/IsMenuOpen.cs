/*
 * Condition that passes when the screen on top of the screen stack is the screen registered under
 * MenuName.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using DorvinoScreenManagement;

namespace dorvino.code.game.nodecanvas.conditiontasks
{
    [Category("Dorvino")]
    [Name("Is menu opened")]
    [Icon("Dorvino")]
    public class IsMenuOpen : ConditionTask
    {
        public BBParameter<string> MenuName;

        protected override bool OnCheck()
        {
            // The name is resolved through ScreenIds, and the result is compared with the
            // currently shown screen using Equals.
            return ScreenManagementGlobals.ScreenStack.CurrentShownScreen().Equals(ScreenIds.GetScreen(MenuName.value));
        }
    }
}
