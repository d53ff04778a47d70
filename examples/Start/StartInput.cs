// The start scene's Rewired Input Manager data: the actions the game names, and their default keyboard
// and mouse maps in the map categories and layouts the game enables and looks up.
using System.Collections.Generic;
using dorvino.code.game;
using Rewired;
using UnityEngine;
using Hero = dorvino.code.game.Strings.ZaldezoActionSet;
using Maps = dorvino.code.game.Strings.RewiredMaps;
using UI = dorvino.code.game.Strings.UIInteractionsSet;
using User = dorvino.code.game.Strings.UserActionSet;

namespace Start
{
    public static class StartInput
    {
        public static void Define()
        {
            var actions = new List<string>(UI.Values);
            actions.AddRange(Hero.Values);
            actions.Remove(Hero.Undefined);
            actions.AddRange(new[] { UI.RightMenuUp, UI.RightMenuDown, UI.RightMenuLeft, UI.RightMenuRight, Hero.Drink,
                User.TakeScreenshot, User.GodMode, User.Restart, User.OneHitOneKill, User.Speedy });
            actions.ForEach(action => ReInput.mapping.DefineAction(action));

            // Play: the hero's moves (the mouse attacks), movement, the quick menu and pause.
            Bind(Maps.Zaldezo, Hero.Dodge, KeyCode.Space);
            Bind(Maps.Zaldezo, Hero.Take, KeyCode.E);
            Bind(Maps.Zaldezo, Hero.SecondaryAttack, KeyCode.Q);
            Bind(Maps.Zaldezo, Hero.Item, KeyCode.F);
            Bind(Maps.Zaldezo, UI.Minimap, KeyCode.M);
            Bind(Maps.Zaldezo, UI.CharacterScreen, KeyCode.C);
            Bind(Maps.Zaldezo, Hero.Melee, KeyCode.Mouse0);
            Bind(Maps.Zaldezo, Hero.Ranged, KeyCode.Mouse1);
            Axis(Maps.Movement, Hero.MoveHorizontally, KeyCode.D, KeyCode.A);
            Axis(Maps.Movement, Hero.MoveVertically, KeyCode.W, KeyCode.S);
            Bind(Maps.FavouritesMenu, UI.FavouritsMenu, KeyCode.R);
            Bind(Maps.FavouritesMenu, UI.QuickMenuSelect, KeyCode.Mouse0);
            Axis(Maps.FavouritesMenu, UI.AxisHorizontal, KeyCode.D, KeyCode.A);
            Axis(Maps.FavouritesMenu, UI.AxisVertical, KeyCode.W, KeyCode.S);
            Bind(Maps.Pause, UI.Menu, KeyCode.Escape);

            // Menus, dialogue and cutscenes.
            foreach (string map in new[] { Maps.UIMap, Maps.Dialogue })
            {
                Bind(map, UI.MenuLeft, KeyCode.LeftArrow);
                Bind(map, UI.MenuRight, KeyCode.RightArrow);
                Axis(map, UI.AxisHorizontal, KeyCode.RightArrow, KeyCode.LeftArrow);
                Axis(map, UI.AxisVertical, KeyCode.UpArrow, KeyCode.DownArrow);
                Bind(map, UI.AButton, KeyCode.Return);
                Bind(map, UI.BButton, KeyCode.Backspace);
            }
            Bind(Maps.UIMap, UI.MenuUp, KeyCode.UpArrow);
            Bind(Maps.UIMap, UI.MenuDown, KeyCode.DownArrow);
            Bind(Maps.UIMap, UI.XButton, KeyCode.X);
            Bind(Maps.UIMap, UI.YButton, KeyCode.Y);
            Bind(Maps.UIMap, UI.CharacterScreen, KeyCode.C);
            Bind(Maps.Dialogue, UI.Dialogue0, KeyCode.Alpha1);
            Bind(Maps.Dialogue, UI.Dialogue1, KeyCode.Alpha2);
            Bind(Maps.Dialogue, UI.Dialogue2, KeyCode.Alpha3);
            Bind(Maps.Dialogue, UI.Dialogue3, KeyCode.Alpha4);
            Bind(Maps.Cutscenes, UI.AButton, KeyCode.Return);
            Bind(Maps.Cutscenes, UI.SkipCutscene, KeyCode.Escape);
        }

        private static void Bind(string map, string action, KeyCode key, Pole pole = Pole.Positive)
        {
            bool mouse = key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6;
            ReInput.mapping.AddDefaultKey(map, action, key, pole, mouse ? Strings.RewiredLayouts.Mouse : Strings.RewiredLayouts.Keyboard);
        }

        private static void Axis(string map, string action, KeyCode positive, KeyCode negative)
        {
            Bind(map, action, positive);
            Bind(map, action, negative, Pole.Negative);
        }
    }
}
