// Stand-in for Unity's Input: keys and mouse, fed by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A, B, C, M, S, X, Z, LeftArrow, RightArrow, RightControl, LeftAlt, Mouse0
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>(), frameHeld = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        // No text is typed on the phone here.
        public static string inputString => "";
        public static bool GetKeyDown(KeyCode key) => frameHeld.Contains(key) && !prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !frameHeld.Contains(key) && prev.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static void SetKey(KeyCode key, bool isHeld) { if (isHeld) held.Add(key); else held.Remove(key); }
        public static void SetMouse(Vector3 pos, bool button0Held) { mousePosition = pos; SetKey(KeyCode.Mouse0, button0Held); }

        internal static void NextFrame()
        {
            prev.Clear(); prev.UnionWith(frameHeld);
            frameHeld.Clear(); frameHeld.UnionWith(held);
        }
        internal static void Clear()
        {
            held.Clear(); prev.Clear(); frameHeld.Clear();
            mousePosition = default;
        }
    }
}
