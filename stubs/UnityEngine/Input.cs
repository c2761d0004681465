// Stands in for Unity's UnityEngine.Input: state the host sets; press/release edges last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 s_MousePosition;
        internal static readonly bool[] s_Buttons = new bool[3];
        private static readonly bool[] s_Prev = new bool[3];
        private static readonly bool[] s_Down = new bool[3];
        private static readonly bool[] s_Up = new bool[3];
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        /// <summary>
        /// Always 0, so no touch input is ever seen, unlike Unity on touch devices.
        /// </summary>
        public static int touchCount { get { return 0; } }

        /// <summary>
        /// Any index gives an empty Touch, where Unity throws for an index out of range.
        /// </summary>
        public static Touch GetTouch(int index) { return new Touch(); }

        public static bool GetMouseButton(int button) { return s_Buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return s_Up[button]; }

        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        internal static void _BeginFrame()
        {
            for (int i = 0; i < s_Buttons.Length; i++)
            {
                s_Down[i] = s_Buttons[i] && !s_Prev[i];
                s_Up[i] = !s_Buttons[i] && s_Prev[i];
                s_Prev[i] = s_Buttons[i];
            }
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            foreach (KeyCode k in s_Keys)
            {
                if (!s_PrevKeys.Contains(k))
                {
                    s_KeysDown.Add(k);
                }
            }
            foreach (KeyCode k in s_PrevKeys)
            {
                if (!s_Keys.Contains(k))
                {
                    s_KeysUp.Add(k);
                }
            }
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
        }

        internal static void _Reset()
        {
            s_MousePosition = Vector3.zero;
            for (int i = 0; i < s_Buttons.Length; i++)
            {
                s_Buttons[i] = s_Prev[i] = s_Down[i] = s_Up[i] = false;
            }
            s_Keys.Clear();
            s_PrevKeys.Clear();
            s_KeysDown.Clear();
            s_KeysUp.Clear();
        }
    }
}
