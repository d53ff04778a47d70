// Stand-in for Rewired: Player (action reads, its controllers and controller maps).
// An action reads the value the host set (ReInput.SetButton/SetAxis) or the keys bound to it in the
// player's enabled keyboard and mouse maps. An action that some map names reads nothing unless one of
// the player's enabled maps holds it. ReInput records every action once a frame, after Update: Down/Up
// compare the value now with the one recorded at the end of the frame before.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private readonly Dictionary<int, ActionState> states = new Dictionary<int, ActionState>();

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            isPlaying = true;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        public bool isPlaying { get; set; }
        public ControllerHelper controllers { get; }

        // The controller that host-set values are credited to: the player's first joystick, else the keyboard.
        internal Controller virtualSource => controllers.joystickCount > 0 ? controllers.Joysticks[0] : ReInput.KeyboardDevice;

        public bool GetButton(string actionName)
        {
            Read(actionName, out float now, out _);
            return now > 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            Read(actionName, out float now, out float before);
            return now > 0f && before <= 0f;
        }

        public bool GetButtonUp(string actionName)
        {
            Read(actionName, out float now, out float before);
            return now <= 0f && before > 0f;
        }

        public float GetAxis(string actionName)
        {
            Read(actionName, out float now, out _);
            return now;
        }

        /// <summary>
        /// Each joystick only stores the level, so no device vibrates, unlike Rewired.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            foreach (Joystick j in controllers.Joysticks)
            {
                j.SetVibration(motorIndex, motorLevel, duration);
            }
        }

        internal void SetVirtual(string actionName, float value)
        {
            State(ReInput.mapping.ActionId(actionName)).hostValue = value;
            if (value != 0f)
            {
                virtualSource.MarkActive();
            }
        }

        internal bool AnyVirtualInput()
        {
            foreach (ActionState s in states.Values)
            {
                if (s.hostValue != 0f)
                {
                    return true;
                }
            }
            return false;
        }

        // Run once a frame by ReInput: keeps every action's value at the end of this frame.
        internal void Record()
        {
            for (int id = 0; ReInput.mapping.GetAction(id) != null; id++)
            {
                State(id);
            }
            foreach (KeyValuePair<int, ActionState> pair in states)
            {
                ActionState s = pair.Value;
                s.previous = s.recorded;
                s.recorded = Sample(pair.Key, s);
                s.frame = Time.frameCount;
            }
        }

        private ActionState State(int actionId)
        {
            if (!states.TryGetValue(actionId, out ActionState s))
            {
                s = new ActionState();
                states[actionId] = s;
            }
            return s;
        }

        private void Read(string actionName, out float now, out float before)
        {
            int actionId = ReInput.mapping.ActionId(actionName);
            ActionState s = State(actionId);
            bool on = isPlaying && ActionEnabled(actionId);
            now = on ? Sample(actionId, s) : 0f;
            before = on ? (s.frame == Time.frameCount ? s.previous : s.recorded) : 0f;
        }

        private float Sample(int actionId, ActionState s)
        {
            if (s.hostValue != 0f)
            {
                return s.hostValue;
            }
            foreach (ControllerMap map in controllers.maps.GetAllMaps())
            {
                // Only keyboard and mouse maps are read, so joystick maps give no input. A
                // joystick's actions come solely from host-set values, unlike Rewired, which reads
                // the joystick elements bound in its maps.
                if (map.enabled && (map.controllerType == ControllerType.Keyboard || map.controllerType == ControllerType.Mouse))
                {
                    float held = map.HeldValue(actionId);
                    if (held != 0f)
                    {
                        controllers.GetController(map.controllerType, map.controllerId)?.MarkActive();
                        return held;
                    }
                }
            }
            return 0f;
        }

        private bool ActionEnabled(int actionId)
        {
            bool named = ReInput.mapping.HasDefaultsFor(actionId);
            foreach (ControllerMap map in controllers.maps.GetAllMaps())
            {
                if (map.ContainsAction(actionId))
                {
                    if (map.enabled)
                    {
                        return true;
                    }
                    named = true;
                }
            }
            return !named;
        }

        private sealed class ActionState
        {
            public float hostValue;
            public float recorded;
            public float previous;
            public int frame = -1;
        }

        public sealed class ControllerHelper
        {
            private readonly Player player;
            private readonly List<Controller> list = new List<Controller>();

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper(player);
            }

            public MapHelper maps { get; }
            public IList<Joystick> Joysticks => list.FindAll(c => c is Joystick).ConvertAll(c => (Joystick)c).AsReadOnly();
            public int joystickCount => list.FindAll(c => c is Joystick).Count;
            /// <summary>
            /// These are fixed at zero and an empty list whatever is added, unlike Rewired, which
            /// reports the custom controllers assigned to the player.
            /// </summary>
            public int customControllerCount => 0;
            public IList<Controller> CustomControllers => new List<Controller>().AsReadOnly();
            public IList<Controller> Controllers => list.AsReadOnly();

            public Controller GetController(ControllerType type, int controllerId)
            {
                return list.Find(c => c.type == type && c.id == controllerId);
            }

            public Controller GetLastActiveController()
            {
                Controller last = null;
                foreach (Controller c in list)
                {
                    float t = c.GetLastTimeActive();
                    if (t >= 0f && (last == null || t >= last.lastActive))
                    {
                        last = c;
                    }
                }
                return last ?? (list.Count > 0 ? list[0] : ReInput.KeyboardDevice);
            }

            public void AddController(ControllerType type, int controllerId, bool removeFromOtherPlayers)
            {
                Controller c = ReInput.controllers.GetController(type, controllerId);
                if (c != null)
                {
                    AddController(c, removeFromOtherPlayers);
                }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null)
                {
                    return;
                }
                if (removeFromOtherPlayers)
                {
                    foreach (Player p in ReInput.PlayerList)
                    {
                        if (p != player)
                        {
                            p.controllers.RemoveController(controller);
                        }
                    }
                }
                if (list.Contains(controller))
                {
                    return;
                }
                list.Add(controller);
                if (controller is Joystick j && j.owner == null)
                {
                    j.owner = player;
                }
            }

            public bool RemoveController(Controller controller)
            {
                if (controller == null || !list.Remove(controller))
                {
                    return false;
                }
                if (controller is Joystick j && j.owner == player)
                {
                    j.owner = null;
                }
                maps.RemoveMapsFor(controller);
                return true;
            }
        }

        // Maps exist for every category and layout the game names, made on first use from the host's defaults
        // (or the user data saved for them) and off until SetMapsEnabled turns them on (the game enables the maps it plays with).
        public sealed class MapHelper
        {
            private readonly Player player;
            private readonly List<ControllerMap> maps = new List<ControllerMap>();

            internal MapHelper(Player player)
            {
                this.player = player;
            }

            public IEnumerable<ControllerMap> GetAllMaps() => maps.ToArray();

            public ControllerMap GetMap(ControllerType type, int controllerId, string categoryName, string layoutName)
            {
                return GetMap(type, controllerId, ReInput.mapping.CategoryId(categoryName), ReInput.mapping.LayoutId(type, layoutName));
            }

            public ControllerMap GetMap(ControllerType type, int controllerId, int categoryId, int layoutId)
            {
                ControllerMap map = Find(type, controllerId, categoryId, layoutId);
                return map ?? Create(type, controllerId, categoryId, layoutId);
            }

            // Rebuilds the maps of that controller type from the host's defaults, keeping which are enabled.
            public void LoadDefaultMaps(ControllerType type)
            {
                foreach (ControllerMap old in maps.FindAll(m => m.controllerType == type))
                {
                    int index = maps.IndexOf(old);
                    ControllerMap fresh = Build(type, old.controllerId, old.categoryId, old.layoutId, old.enabled);
                    maps[index] = fresh;
                }
            }

            public bool RemoveMap(ControllerType type, int controllerId, string categoryName, string layoutName)
            {
                ControllerMap map = Find(type, controllerId, ReInput.mapping.CategoryId(categoryName), ReInput.mapping.LayoutId(type, layoutName));
                return map != null && maps.Remove(map);
            }

            // Turns on or off the maps of that category and layout for each controller of the type the player has.
            public void SetMapsEnabled(bool state, ControllerType type, string categoryName, string layoutName)
            {
                int categoryId = ReInput.mapping.CategoryId(categoryName);
                int layoutId = ReInput.mapping.LayoutId(type, layoutName);
                foreach (Controller c in player.controllers.Controllers)
                {
                    if (c.type == type)
                    {
                        GetMap(type, c.id, categoryId, layoutId).enabled = state;
                    }
                }
            }

            internal void RemoveMapsFor(Controller c)
            {
                maps.RemoveAll(m => m.controllerType == c.type && m.controllerId == c.id);
            }

            internal void Restore(ControllerType type, int controllerId, int categoryId, int layoutId, IEnumerable<ActionElementMap> elements)
            {
                GetMap(type, controllerId, categoryId, layoutId).ReplaceElements(elements);
            }

            private ControllerMap Find(ControllerType type, int controllerId, int categoryId, int layoutId)
            {
                return maps.Find(m => m.controllerType == type && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
            }

            private ControllerMap Create(ControllerType type, int controllerId, int categoryId, int layoutId)
            {
                ControllerMap map = Build(type, controllerId, categoryId, layoutId, false);
                List<ActionElementMap> saved = FileUserDataStore.SavedElements(player.id, map);
                if (saved != null)
                {
                    map.ReplaceElements(saved);
                }
                maps.Add(map);
                return map;
            }

            private static ControllerMap Build(ControllerType type, int controllerId, int categoryId, int layoutId, bool enabled)
            {
                var map = new ControllerMap(type, controllerId, categoryId, layoutId) { enabled = enabled };
                foreach (ReInput.DefaultElement d in ReInput.mapping.defaults)
                {
                    if (d.Matches(map))
                    {
                        map.Add(d.Create());
                    }
                }
                return map;
            }
        }
    }
}
