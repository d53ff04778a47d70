// Stand-in for Rewired: controllers (keyboard and mouse read from UnityEngine.Input, joysticks driven by the host).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }

    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
    }

    public struct ControllerPollingInfo
    {
        public ControllerPollingInfo(ControllerType controllerType, int controllerId, KeyCode keyboardKey, string elementIdentifierName)
        {
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.keyboardKey = keyboardKey;
            this.elementIdentifierName = elementIdentifierName;
        }

        public ControllerType controllerType { get; }
        public int controllerId { get; }
        public KeyCode keyboardKey { get; }
        public string elementIdentifierName { get; }
    }

    public abstract class Controller
    {
        private float lastActiveTime = -1f;
        private int sampledFrame = -1;
        private bool anyNow;
        private bool anyBefore;

        protected Controller(int id, string name, ControllerType type, Guid hardwareTypeGuid)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }
        public Guid hardwareTypeGuid { get; }

        public virtual bool GetAnyButton()
        {
            Sample();
            return anyNow;
        }

        public virtual bool GetAnyButtonDown()
        {
            Sample();
            return anyNow && !anyBefore;
        }

        public float GetLastTimeActive()
        {
            if (RawAnyButton())
            {
                MarkActive();
            }
            return lastActiveTime;
        }

        internal float lastActive => lastActiveTime;

        internal void MarkActive()
        {
            lastActiveTime = Time.unscaledTime;
            ReInput.NoteActive(this);
        }

        protected abstract bool RawAnyButton();

        private void Sample()
        {
            if (sampledFrame == Time.frameCount)
            {
                return;
            }
            anyBefore = sampledFrame == -1 ? false : anyNow;
            anyNow = RawAnyButton();
            sampledFrame = Time.frameCount;
            if (anyNow)
            {
                MarkActive();
            }
        }
    }

    public sealed class Keyboard : Controller
    {
        private static KeyCode[] keys;

        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard, Guid.Empty)
        {
        }

        internal static KeyCode[] Keys
        {
            get
            {
                if (keys == null)
                {
                    var list = new List<KeyCode>();
                    foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                    {
                        string n = k.ToString();
                        if (k != KeyCode.None && !n.StartsWith("Mouse") && !n.StartsWith("Joystick") && !list.Contains(k))
                        {
                            list.Add(k);
                        }
                    }
                    keys = list.ToArray();
                }
                return keys;
            }
        }

        public override bool GetAnyButtonDown()
        {
            foreach (KeyCode k in Keys)
            {
                if (Input.GetKeyDown(k))
                {
                    MarkActive();
                    return true;
                }
            }
            return false;
        }

        protected override bool RawAnyButton()
        {
            foreach (KeyCode k in Keys)
            {
                if (Input.GetKey(k))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class Mouse : Controller
    {
        internal const int ButtonCount = 3;

        internal Mouse() : base(0, "Mouse", ControllerType.Mouse, Guid.Empty)
        {
        }

        public override bool GetAnyButtonDown()
        {
            for (int i = 0; i < ButtonCount; i++)
            {
                if (Input.GetMouseButtonDown(i))
                {
                    MarkActive();
                    return true;
                }
            }
            return false;
        }

        protected override bool RawAnyButton()
        {
            for (int i = 0; i < ButtonCount; i++)
            {
                if (Input.GetMouseButton(i))
                {
                    return true;
                }
            }
            return false;
        }
    }

    // A plain joystick: its buttons are the actions the host sets for the player that owns it.
    public sealed class Joystick : Controller
    {
        private readonly float[] motorValues = new float[2];
        private readonly float[] motorEnds = new float[2];

        internal Joystick(int id, string name, Guid hardwareTypeGuid) : base(id, name, ControllerType.Joystick, hardwareTypeGuid)
        {
        }

        internal Player owner;

        /// <summary>
        /// Only clamps and stores each motor's level and end time. Nothing reaches a device, unlike
        /// Rewired, which drives the joystick's motors.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= motorValues.Length)
            {
                return;
            }
            motorValues[motorIndex] = Mathf.Clamp01(motorLevel);
            motorEnds[motorIndex] = duration > 0f ? Time.unscaledTime + duration : float.MaxValue;
        }

        /// <summary>
        /// No hardware buttons are read here. The joystick counts as pressed only while its owner
        /// credits host-set action values to it, whereas a Rewired joystick reports its device's
        /// own buttons.
        /// </summary>
        protected override bool RawAnyButton()
        {
            return owner != null && owner.virtualSource == this && owner.AnyVirtualInput();
        }
    }
}
