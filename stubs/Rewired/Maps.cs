// Stand-in for Rewired: actions, map categories, layouts, controller maps and their element maps.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Rewired
{
    public class InputAction
    {
        internal InputAction(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int id { get; }
        public string name { get; }
    }

    public class ActionElementMap
    {
        private static int nextId = 1;

        /// <summary>
        /// An element map here holds only a KeyCode and a pole. It can bind a keyboard key or a
        /// mouse button but no axis or joystick element, unlike a Rewired element map.
        /// </summary>
        internal ActionElementMap(int actionId, Pole axisContribution, KeyCode keyCode, string elementName)
        {
            id = nextId++;
            Set(actionId, axisContribution, keyCode, elementName);
        }

        public int id { get; internal set; }
        public int actionId { get; private set; }
        public Pole axisContribution { get; private set; }
        public KeyCode keyCode { get; private set; }
        public string elementIdentifierName { get; private set; }
        public ControllerMap controllerMap { get; internal set; }

        internal void Set(int action, Pole pole, KeyCode key, string elementName)
        {
            actionId = action;
            axisContribution = pole;
            keyCode = key;
            elementIdentifierName = elementName ?? ElementName(key);
        }

        internal ActionElementMap Copy()
        {
            var copy = new ActionElementMap(actionId, axisContribution, keyCode, elementIdentifierName);
            copy.id = id;
            return copy;
        }


        // Held state of this element on the keyboard or mouse.
        internal bool IsHeld()
        {
            if (keyCode == KeyCode.None)
            {
                return false;
            }
            int mouseButton = keyCode - KeyCode.Mouse0;
            if (mouseButton >= 0 && mouseButton <= 6)
            {
                return Input.GetMouseButton(mouseButton);
            }
            return Input.GetKey(keyCode);
        }

        // Readable name of a key: "LeftShift" -> "Left Shift", "Alpha1" -> "1", "Mouse0" -> "Left Mouse Button".
        internal static string ElementName(KeyCode key)
        {
            if (key == KeyCode.None)
            {
                return string.Empty;
            }
            switch (key)
            {
                case KeyCode.Mouse0: return "Left Mouse Button";
                case KeyCode.Mouse1: return "Right Mouse Button";
                case KeyCode.Mouse2: return "Mouse Button 3";
            }
            string n = key.ToString();
            if (n.StartsWith("Alpha") && n.Length > 5)
            {
                return n.Substring(5);
            }
            var sb = new StringBuilder();
            for (int i = 0; i < n.Length; i++)
            {
                char c = n[i];
                if (i > 0 && char.IsLower(n[i - 1]) && (char.IsUpper(c) || char.IsDigit(c)))
                {
                    sb.Append(' ');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public class ControllerMap
    {
        private static int nextId = 1;
        private readonly List<ActionElementMap> elements = new List<ActionElementMap>();

        internal ControllerMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
        {
            id = nextId++;
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
            enabled = true;
        }

        public int id { get; }
        public ControllerType controllerType { get; }
        public int controllerId { get; }
        public int categoryId { get; }
        public int layoutId { get; }
        public bool enabled { get; set; }
        public IList<ActionElementMap> AllMaps => elements.AsReadOnly();

        public ActionElementMap[] ElementMapsWithAction(string actionName)
        {
            return ElementMapsWithAction(ReInput.mapping.ActionId(actionName));
        }

        public ActionElementMap[] ElementMapsWithAction(int actionId)
        {
            return elements.FindAll(e => e.actionId == actionId).ToArray();
        }

        public bool ContainsAction(int actionId)
        {
            return elements.Exists(e => e.actionId == actionId);
        }

        public ActionElementMap GetElementMap(int elementMapId)
        {
            return elements.Find(e => e.id == elementMapId);
        }

        public bool ContainsElementMap(int elementMapId)
        {
            return GetElementMap(elementMapId) != null;
        }

        public bool DeleteElementMap(int elementMapId)
        {
            ActionElementMap e = GetElementMap(elementMapId);
            if (e == null)
            {
                return false;
            }
            elements.Remove(e);
            e.controllerMap = null;
            return true;
        }

        internal ActionElementMap Add(ActionElementMap e)
        {
            e.controllerMap = this;
            elements.Add(e);
            return e;
        }

        internal void ReplaceElements(IEnumerable<ActionElementMap> source)
        {
            foreach (ActionElementMap e in elements)
            {
                e.controllerMap = null;
            }
            elements.Clear();
            foreach (ActionElementMap e in source)
            {
                Add(e.Copy());
            }
        }

        // Signed contribution of the held keys or buttons bound to the action.
        internal float HeldValue(int actionId)
        {
            float v = 0f;
            foreach (ActionElementMap e in elements)
            {
                if (e.actionId == actionId && e.IsHeld())
                {
                    v += e.axisContribution == Pole.Positive ? 1f : -1f;
                }
            }
            return Mathf.Clamp(v, -1f, 1f);
        }
    }
}
