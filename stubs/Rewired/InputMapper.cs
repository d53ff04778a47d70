// Stand-in for Rewired: InputMapper. While started it waits for the next key (keyboard map) or mouse
// button (mouse map) pressed through UnityEngine.Input, checks it against the player's other bindings and
// assigns it to the action being mapped. Polled once a frame through UnityEngine.EngineLoop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public struct ElementAssignmentConflictInfo
    {
        internal ElementAssignmentConflictInfo(ControllerMap map, int elementMapId)
        {
            controllerMap = map;
            this.elementMapId = elementMapId;
        }

        public ControllerMap controllerMap { get; }
        public int elementMapId { get; }
    }

    public class InputMapper
    {
        private static readonly List<InputMapper> running = new List<InputMapper>();
        private static bool ticking;

        static InputMapper()
        {
            EngineLoop.ResetHandlers += running.Clear;
        }

        private Context context;
        private float startTime;
        private bool listening;
        private bool waitingForResponse;

        public enum ConflictResponse
        {
            Cancel,
            Replace,
            Add,
            Ignore
        }

        public Options options { get; set; } = new Options();

        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;
        public event Action<StoppedEventData> StoppedEvent;
        public event Action<TimedOutEventData> TimedOutEvent;
        public event Action<CanceledEventData> CanceledEvent;
        public event Action<ErrorEventData> ErrorEvent;

        public bool Start(Context mappingContext)
        {
            Stop();
            if (mappingContext == null || mappingContext.controllerMap == null || ReInput.mapping.GetAction(mappingContext.actionId) == null)
            {
                ErrorEvent?.Invoke(new ErrorEventData("Invalid mapping context."));
                return false;
            }
            context = mappingContext;
            startTime = Time.unscaledTime;
            listening = true;
            running.Add(this);
            if (!ticking)
            {
                ticking = true;
                EngineLoop.AddTicker(TickAll);
            }
            return true;
        }

        public void Stop()
        {
            if (!listening)
            {
                return;
            }
            listening = false;
            waitingForResponse = false;
            context = null;
            running.Remove(this);
            StoppedEvent?.Invoke(new StoppedEventData());
        }

        private void Cancel()
        {
            CanceledEvent?.Invoke(new CanceledEventData());
            Stop();
        }

        public void RemoveAllEventListeners()
        {
            InputMappedEvent = null;
            ConflictFoundEvent = null;
            StoppedEvent = null;
            TimedOutEvent = null;
            CanceledEvent = null;
            ErrorEvent = null;
        }

        private static void TickAll()
        {
            foreach (InputMapper m in running.ToArray())
            {
                m.Tick();
            }
        }

        private void Tick()
        {
            if (!listening || waitingForResponse)
            {
                return;
            }
            if (options.timeout > 0f && Time.unscaledTime - startTime >= options.timeout)
            {
                TimedOutEvent?.Invoke(new TimedOutEventData());
                Stop();
                return;
            }
            ControllerMap map = context.controllerMap;
            KeyCode pressed = Poll(map.controllerType);
            if (pressed == KeyCode.None)
            {
                return;
            }
            var info = new ControllerPollingInfo(map.controllerType, map.controllerId, pressed, ActionElementMap.ElementName(pressed));
            if (options.isElementAllowedCallback != null && !options.isElementAllowedCallback(info))
            {
                return;
            }
            if (!listening)
            {
                return;
            }
            Pole pole = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            List<ElementAssignmentConflictInfo> conflicts = options.checkForConflicts ? FindConflicts(map, pressed) : new List<ElementAssignmentConflictInfo>();
            if (conflicts.Count == 0 || ConflictFoundEvent == null)
            {
                Delete(conflicts);
                Assign(pressed, pole);
                return;
            }
            waitingForResponse = true;
            Context asked = context;
            ConflictFoundEvent(new ConflictFoundEventData(conflicts, response =>
            {
                if (context != asked || !waitingForResponse)
                {
                    return;
                }
                waitingForResponse = false;
                switch (response)
                {
                    case ConflictResponse.Replace:
                        Delete(conflicts);
                        Assign(pressed, pole);
                        break;
                    case ConflictResponse.Add:
                        Assign(pressed, pole);
                        break;
                    case ConflictResponse.Cancel:
                        Cancel();
                        break;
                }
            }));
        }

        /// <summary>
        /// Only keyboard keys and the first three mouse buttons are polled. A joystick map or a
        /// mouse-axis binding never receives an element here, so such a mapping runs until it times
        /// out, unlike Rewired, which also polls joystick elements and axes.
        /// </summary>
        private static KeyCode Poll(ControllerType type)
        {
            if (type == ControllerType.Keyboard)
            {
                foreach (KeyCode k in Keyboard.Keys)
                {
                    if (Input.GetKeyDown(k))
                    {
                        return k;
                    }
                }
            }
            else if (type == ControllerType.Mouse)
            {
                for (int i = 0; i < Mouse.ButtonCount; i++)
                {
                    if (Input.GetMouseButtonDown(i))
                    {
                        return KeyCode.Mouse0 + i;
                    }
                }
            }
            return KeyCode.None;
        }

        // Other bindings of the same key on the same controller, in any of the owning player's maps.
        private List<ElementAssignmentConflictInfo> FindConflicts(ControllerMap target, KeyCode key)
        {
            var found = new List<ElementAssignmentConflictInfo>();
            int replacedId = context.actionElementMapToReplace != null ? context.actionElementMapToReplace.id : -1;
            foreach (Player p in ReInput.PlayerList)
            {
                bool owns = false;
                foreach (ControllerMap m in p.controllers.maps.GetAllMaps())
                {
                    owns |= m == target;
                }
                if (!owns)
                {
                    continue;
                }
                foreach (ControllerMap m in p.controllers.maps.GetAllMaps())
                {
                    if (m.controllerType != target.controllerType || m.controllerId != target.controllerId)
                    {
                        continue;
                    }
                    foreach (ActionElementMap e in m.AllMaps)
                    {
                        if (e.id != replacedId && e.keyCode == key)
                        {
                            found.Add(new ElementAssignmentConflictInfo(m, e.id));
                        }
                    }
                }
            }
            return found;
        }

        private static void Delete(List<ElementAssignmentConflictInfo> conflicts)
        {
            foreach (ElementAssignmentConflictInfo c in conflicts)
            {
                c.controllerMap.DeleteElementMap(c.elementMapId);
            }
        }

        private void Assign(KeyCode key, Pole pole)
        {
            ControllerMap map = context.controllerMap;
            ActionElementMap element = context.actionElementMapToReplace != null ? map.GetElementMap(context.actionElementMapToReplace.id) : null;
            if (element != null)
            {
                element.Set(context.actionId, pole, key, null);
            }
            else
            {
                element = map.Add(new ActionElementMap(context.actionId, pole, key, null));
            }
            InputMappedEvent?.Invoke(new InputMappedEventData(element));
            Stop();
        }

        public class Context
        {
            public int actionId { get; set; }
            public ControllerMap controllerMap { get; set; }
            public AxisRange actionRange { get; set; }
            public ActionElementMap actionElementMapToReplace { get; set; }
        }

        /// <summary>
        /// Of these options, this stub reads only timeout, checkForConflicts and
        /// isElementAllowedCallback. The rest are stored and ignored, while Rewired applies them
        /// while polling to modifier keys, mouse axes and buttons on full-axis actions.
        /// </summary>
        public class Options
        {
            public float timeout { get; set; } = 5f;
            public bool checkForConflicts { get; set; } = true;
            public bool allowButtonsOnFullAxisAssignment { get; set; } = true;
            public bool ignoreMouseXAxis { get; set; }
            public bool ignoreMouseYAxis { get; set; }
            public bool allowKeyboardModifierKeyAsPrimary { get; set; }
            public bool allowKeyboardKeysWithModifiers { get; set; } = true;
            public float holdDurationToMapKeyboardModifierKeyAsPrimary { get; set; }
            public Func<ControllerPollingInfo, bool> isElementAllowedCallback { get; set; }
        }

        public class InputMappedEventData
        {
            internal InputMappedEventData(ActionElementMap actionElementMap)
            {
                this.actionElementMap = actionElementMap;
            }

            public ActionElementMap actionElementMap { get; }
        }

        public class ConflictFoundEventData
        {
            internal ConflictFoundEventData(IList<ElementAssignmentConflictInfo> conflicts, Action<ConflictResponse> responseCallback)
            {
                this.conflicts = conflicts;
                this.responseCallback = responseCallback;
            }

            public IList<ElementAssignmentConflictInfo> conflicts { get; }
            public Action<ConflictResponse> responseCallback { get; }
        }

        public class StoppedEventData
        {
        }

        public class TimedOutEventData
        {
        }

        public class CanceledEventData
        {
        }

        public class ErrorEventData
        {
            internal ErrorEventData(string message)
            {
                this.message = message;
            }

            public string message { get; }
        }
    }
}
