/*
 * Creates one ScreenId per name in the game's screen-name list when the class is first used, then
 * returns them by name.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;

namespace DorvinoScreenManagement {
    public static class ScreenIds {
        private static Dictionary<string, ScreenId> allScreens;

        static ScreenIds() {
            allScreens = new Dictionary<string, ScreenId>();
            foreach (var key in dorvino.code.game.Strings.ScreenIds.Values) {
                // Add throws on a repeated name, so each name may appear only once.
                allScreens.Add(key, new ScreenId(key));
            }
        }

        public static ScreenId GetScreen(string name) {
            if (allScreens.TryGetValue(name, out var screenId)) return screenId;
            DorvinoDebug.LogError($"screen id {name} not found!");
            return new ScreenId();
        }
    }
}
