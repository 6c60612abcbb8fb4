// Stand-in for Unity's Input: keys, mouse and typed text, fed by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>(), frameHeld = new HashSet<KeyCode>();
        static string typed = "", frameTyped = "";

        public static Vector3 mousePosition { get; private set; }
        public static string inputString => frameTyped;
        public static bool GetKey(KeyCode key) => frameHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => frameHeld.Contains(key) && !prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !frameHeld.Contains(key) && prev.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static void SetKey(KeyCode key, bool isHeld) { if (isHeld) held.Add(key); else held.Remove(key); }
        public static void SetMouse(Vector3 pos, bool button0Held) { mousePosition = pos; SetKey(KeyCode.Mouse0, button0Held); }
        public static void SetInputString(string s) => typed = s ?? "";

        internal static void NextFrame()
        {
            prev.Clear(); prev.UnionWith(frameHeld);
            frameHeld.Clear(); frameHeld.UnionWith(held);
            frameTyped = typed; typed = "";
        }
        internal static void Clear()
        {
            held.Clear(); prev.Clear(); frameHeld.Clear();
            typed = frameTyped = "";
            mousePosition = default;
        }
    }
}
