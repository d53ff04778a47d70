// Stand-in for Rewired: ReInput (players, controllers, mapping data, user data store, connection events).
// Stand-in-only entries for the host: SetButton, SetAxis, ConnectJoystick, and mapping.DefineAction and
// mapping.AddDefaultKey (the Input Manager's actions and default maps). Every player's actions are
// recorded once a frame through EngineLoop. EngineLoop.Reset clears it all but the saved user data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private static Keyboard keyboard = new Keyboard();
        private static Mouse mouse = new Mouse();
        private static readonly List<Joystick> joysticks = new List<Joystick>();
        private static readonly List<Player> playerList = new List<Player>();
        private static Player systemPlayer;
        private static Controller lastActive;
        private static int nextJoystickId;

        static ReInput()
        {
            EngineLoop.ResetHandlers += Reset;
            EngineLoop.AddTicker(() => playerList.ForEach(p => p.Record()));
        }

        /// <summary>
        /// isReady is always true in this stub. Rewired gives false until its Input Manager has
        /// initialized.
        /// </summary>
        public static bool isReady => true;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; private set; } = new MappingHelper();
        public static TimeHelper time { get; } = new TimeHelper();
        public static Interfaces.IUserDataStore userDataStore { get; } = new FileUserDataStore();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        // Host entry: holds (true) or releases (false) the button of an action for a player.
        public static void SetButton(int playerId, string action, bool pressed)
        {
            players.GetPlayer(playerId).SetVirtual(action, pressed ? 1f : 0f);
        }

        // Host entry: sets the value of an axis action for a player (0 releases it).
        public static void SetAxis(int playerId, string action, float value)
        {
            players.GetPlayer(playerId).SetVirtual(action, Mathf.Clamp(value, -1f, 1f));
        }

        // Host entry: plugs in a plain joystick; it goes to the first player without one.
        public static Joystick ConnectJoystick(string name = "Joystick", Guid hardwareTypeGuid = default)
        {
            var joystick = new Joystick(nextJoystickId++, name, hardwareTypeGuid);
            joysticks.Add(joystick);
            foreach (Player p in PlayerList)
            {
                if (p.controllers.joystickCount == 0)
                {
                    p.controllers.AddController(joystick, false);
                    break;
                }
            }
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick));
            return joystick;
        }

        // Run by EngineLoop.Reset: forgets players, joysticks, actions and maps.
        private static void Reset()
        {
            keyboard = new Keyboard();
            mouse = new Mouse();
            joysticks.Clear();
            playerList.Clear();
            systemPlayer = null;
            lastActive = null;
            nextJoystickId = 0;
            mapping = new MappingHelper();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        internal static List<Player> PlayerList => playerList;
        internal static Keyboard KeyboardDevice => keyboard;

        internal static void NoteActive(Controller c)
        {
            if (lastActive == null || c.lastActive >= lastActive.lastActive)
            {
                lastActive = c;
            }
        }

        internal static Controller LastActive()
        {
            keyboard.GetLastTimeActive();
            mouse.GetLastTimeActive();
            return lastActive ?? keyboard;
        }

        private static Player AddPlayer(int id, string name)
        {
            var p = new Player(id, name);
            playerList.Add(p);
            playerList.Sort((a, b) => a.id.CompareTo(b.id));
            if (id == 0)
            {
                p.controllers.AddController(keyboard, false);
                p.controllers.AddController(mouse, false);
            }
            foreach (Joystick j in joysticks)
            {
                if (j.owner == null && p.controllers.joystickCount == 0)
                {
                    p.controllers.AddController(j, false);
                }
            }
            return p;
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            public IList<Player> Players => playerList.AsReadOnly();
            public IList<Player> AllPlayers
            {
                get
                {
                    var all = new List<Player>(playerList);
                    all.Add(SystemPlayer);
                    return all.AsReadOnly();
                }
            }

            public Player SystemPlayer => systemPlayer ?? (systemPlayer = new Player(9999999, "SYSTEM"));

            // Players exist for every id or name asked for; "Player3" is the player with id 3.
            public Player GetPlayer(int playerId)
            {
                // Rewired returns null for a player id or name it has no player for. This stub
                // makes that player instead.
                if (playerId == 9999999)
                {
                    return SystemPlayer;
                }
                Player p = playerList.Find(x => x.id == playerId);
                return p ?? AddPlayer(playerId, "Player" + playerId);
            }

            public Player GetPlayer(string name)
            {
                if (name == "SYSTEM")
                {
                    return SystemPlayer;
                }
                Player p = playerList.Find(x => x.name == name);
                if (p != null)
                {
                    return p;
                }
                if (name != null && name.StartsWith("Player") && int.TryParse(name.Substring(6), out int id) && id >= 0)
                {
                    return GetPlayer(id);
                }
                int next = 0;
                while (playerList.Exists(x => x.id == next))
                {
                    next++;
                }
                return AddPlayer(next, name);
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            public Keyboard Keyboard => keyboard;
            public Mouse Mouse => mouse;
            public IList<Controller> Controllers
            {
                get
                {
                    var all = new List<Controller> { keyboard, mouse };
                    all.AddRange(joysticks);
                    return all.AsReadOnly();
                }
            }

            public Joystick[] GetJoysticks() => joysticks.ToArray();

            public Controller GetController(ControllerType type, int id)
            {
                switch (type)
                {
                    case ControllerType.Keyboard: return keyboard;
                    case ControllerType.Mouse: return mouse;
                    case ControllerType.Joystick: return joysticks.Find(j => j.id == id);
                    default: return null;
                }
            }

            public Controller GetLastActiveController() => LastActive();

            public bool GetAnyButtonDown(ControllerType type)
            {
                foreach (Controller c in Controllers)
                {
                    if (c.type == type && c.GetAnyButtonDown())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public sealed class TimeHelper
        {
            internal TimeHelper()
            {
            }

            public float unscaledTime => Time.unscaledTime;
        }

        // Actions, map categories and layouts exist for every name asked for, with ids in first-use order.
        public sealed class MappingHelper
        {
            private readonly List<InputAction> actions = new List<InputAction>();
            private readonly List<string> categories = new List<string>();
            private readonly Dictionary<ControllerType, List<string>> layouts = new Dictionary<ControllerType, List<string>>();
            internal readonly List<DefaultElement> defaults = new List<DefaultElement>();

            internal MappingHelper()
            {
            }

            public InputAction GetAction(int actionId) => actionId >= 0 && actionId < actions.Count ? actions[actionId] : null;

            public int GetMapCategoryId(string name) => CategoryId(name);

            // Host entry: defines an action by name (actions are also made on first use).
            public int DefineAction(string name)
            {
                int id = actions.FindIndex(a => a.name == name);
                if (id < 0)
                {
                    id = actions.Count;
                    actions.Add(new InputAction(id, name));
                }
                return id;
            }

            // Host entry: binds a key (KeyCode.Mouse0..6 go to the mouse) to an action in a map category.
            // A null layout applies to every layout of that controller type.
            public void AddDefaultKey(string mapCategory, string action, KeyCode key, Pole pole = Pole.Positive, string layout = null)
            {
                int mouseButton = key - KeyCode.Mouse0;
                ControllerType type = mouseButton >= 0 && mouseButton <= 6 ? ControllerType.Mouse : ControllerType.Keyboard;
                defaults.Add(new DefaultElement(type, CategoryId(mapCategory), layout == null ? -1 : LayoutId(type, layout), ActionId(action), pole, key, null));
            }

            internal int ActionId(string name) => string.IsNullOrEmpty(name) ? -1 : DefineAction(name);

            internal string CategoryName(int id) => categories[id];

            internal string LayoutName(ControllerType type, int id) => layouts[type][id];

            internal int CategoryId(string name) => IdOf(categories, name);

            internal int LayoutId(ControllerType type, string name)
            {
                if (!layouts.TryGetValue(type, out List<string> list))
                {
                    list = new List<string>();
                    layouts[type] = list;
                }
                return IdOf(list, name ?? string.Empty);
            }

            internal bool HasDefaultsFor(int actionId) => defaults.Exists(d => d.actionId == actionId);

            private static int IdOf(List<string> names, string name)
            {
                if (name == null)
                {
                    return -1;
                }
                int id = names.IndexOf(name);
                if (id < 0)
                {
                    id = names.Count;
                    names.Add(name);
                }
                return id;
            }
        }

        internal sealed class DefaultElement
        {
            public readonly ControllerType type;
            public readonly int categoryId;
            public readonly int layoutId;
            public readonly int actionId;
            public readonly Pole pole;
            public readonly KeyCode key;
            public readonly string elementName;

            public DefaultElement(ControllerType type, int categoryId, int layoutId, int actionId, Pole pole, KeyCode key, string elementName)
            {
                this.type = type;
                this.categoryId = categoryId;
                this.layoutId = layoutId;
                this.actionId = actionId;
                this.pole = pole;
                this.key = key;
                this.elementName = elementName;
            }

            public bool Matches(ControllerMap map)
            {
                return map.controllerType == type && map.categoryId == categoryId && (layoutId < 0 || map.layoutId == layoutId);
            }

            public ActionElementMap Create() => new ActionElementMap(actionId, pole, key, elementName);
        }
    }
}
