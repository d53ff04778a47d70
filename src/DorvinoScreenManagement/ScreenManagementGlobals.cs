using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace DorvinoScreenManagement {
    /// <summary>
    /// Global objects for the screen management system
    /// </summary>
    public static class ScreenManagementGlobals {
        /// <summary>
        /// Single shared stack, built on first access to this class.
        /// </summary>
        public static ScreenStack ScreenStack;

        static ScreenManagementGlobals() {
            ScreenStack = new ScreenStack();
        }
    }
}
