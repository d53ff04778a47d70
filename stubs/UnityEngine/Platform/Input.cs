// Stand-in for Unity's input module (UnityEngine Input, KeyCode, Touch, Cursor, CursorLockMode): no devices; keys, buttons, axes, mouse and touches hold what a test or the host sets. Down/Up last the one frame in which the change was set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Percent = 37,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        LeftCurlyBracket = 123,
        Pipe = 124,
        RightCurlyBracket = 125,
        Tilde = 126,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        RightApple = 309,
        LeftCommand = 310,
        LeftApple = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
        Help = 315,
        Print = 316,
        SysReq = 317,
        Break = 318,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
        JoystickButton10 = 340,
        JoystickButton11 = 341,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
        JoystickButton16 = 346,
        JoystickButton17 = 347,
        JoystickButton18 = 348,
        JoystickButton19 = 349
    }

    /// <summary>
    /// Touch carries no data here, unlike Unity's Touch, which holds a position, a phase and a
    /// finger id.
    /// </summary>
    public struct Touch
    {
    }

    public static class Input
    {
        private sealed class State
        {
            public bool held;
            public int downFrame = -1;
            public int upFrame = -1;

            public void Set(bool pressed)
            {
                if (pressed && !held)
                {
                    held = true;
                    downFrame = Time.frameCount;
                }
                else if (!pressed && held)
                {
                    held = false;
                    upFrame = Time.frameCount;
                }
            }

            public bool Down => downFrame == Time.frameCount;

            public bool Up => upFrame == Time.frameCount;
        }

        private static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        private static readonly Dictionary<string, State> buttons = new Dictionary<string, State>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] s_Touches = new Touch[0];
        private static Vector3 s_MousePosition;
        private static Vector2 s_MouseScrollDelta;
        public static string inputString = string.Empty;

        static Input()
        {
            EngineLoop.ResetHandlers += ResetInputAxes;
        }

        private static State Key(KeyCode key)
        {
            State s;
            if (!keys.TryGetValue(key, out s))
            {
                s = new State();
                keys[key] = s;
            }
            return s;
        }

        // Stand-in only: the host or a test presses and releases keys, buttons and mouse buttons, and sets axes, the mouse and touches.
        public static void SetKey(KeyCode key, bool pressed)
        {
            Key(key).Set(pressed);
        }

        public static bool GetKey(KeyCode key)
        {
            State s;
            return keys.TryGetValue(key, out s) && s.held;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            State s;
            return keys.TryGetValue(key, out s) && s.Down;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            State s;
            return keys.TryGetValue(key, out s) && s.Up;
        }

        /// <summary>
        /// An axis that was never set reads 0 here, whereas Unity throws an ArgumentException for
        /// an axis name that is not set up in its input manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName ?? string.Empty, out v) ? v : 0f;
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static Vector3 mousePosition => s_MousePosition;

        public static Touch[] touches => (Touch[])s_Touches.Clone();

        /// <summary>
        /// Unity zeroes axes and buttons for one frame only. Here every key, button, axis, touch,
        /// scroll delta and typed string is forgotten until it is set again, so a held key reads as
        /// released from then on. The mouse position is kept.
        /// </summary>
        public static void ResetInputAxes()
        {
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            s_Touches = new Touch[0];
            s_MouseScrollDelta = Vector2.zero;
            inputString = string.Empty;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }
}
