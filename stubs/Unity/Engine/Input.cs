// Stand-in for the Unity engine's Input (UnityEngine): key, mouse and touch state that the start program and tests set
// (SetKey, SetMouseButton, mousePosition, mouseScrollDelta, SetTouches); "Down"/"Up" and the scroll last until the end
// of the next EngineLoop frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch[] touches = new Touch[0];

        /// <summary>
        /// Settable here so callers can place the pointer, while in Unity mousePosition and
        /// mouseScrollDelta are read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

        internal static void EndFrame() { down.Clear(); up.Clear(); mouseScrollDelta = Vector2.zero; }
        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Only some of Unity's key codes exist, with Unity's numbers, and F, X and Z are among the
    /// letters left out.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57, Equals = 61,
        A = 97, B = 98, C = 99, D = 100, E = 101, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, Y = 121,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, RightCommand = 309, LeftCommand = 310,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
