// Stand-in for UnityEngine's Input (Unity is not rebuilt): mouse and keys as the host sets them; "Down"/"Up" hold for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public class Input
    {
        private static Vector3 s_vMousePosition = Vector3.zero;
        private static bool[] s_arrButton = new bool[3];
        private static int[] s_arrDownFrame = new int[3];
        private static readonly Dictionary<KeyCode, int> s_mapKeyDownFrame = new Dictionary<KeyCode, int>();

        #region Host setters
        public static void SetMousePosition(Vector3 position) { s_vMousePosition = position; }

        // a press shows in GetMouseButtonDown during the next frame
        public static void SetMouseButton(int button, bool down)
        {
            if (s_arrButton[button] == down) return;
            s_arrButton[button] = down;
            if (down) s_arrDownFrame[button] = Time.frameCount + 1;
        }

        // a key press: GetKeyUp on the frame after next
        public static void PressKey(KeyCode key) { s_mapKeyDownFrame[key] = Time.frameCount + 1; }

        internal static void Clear()
        {
            s_vMousePosition = Vector3.zero;
            s_arrButton = new bool[3];
            s_arrDownFrame = new int[3];
            s_mapKeyDownFrame.Clear();
        }
        #endregion

        public static Vector3 mousePosition { get { return s_vMousePosition; } }
        public static int touchCount { get { return 0; } }
        public static bool GetMouseButton(int button) { return s_arrButton[button]; }
        public static bool GetMouseButtonDown(int button) { return s_arrDownFrame[button] == Time.frameCount && Time.frameCount > 0; }

        public static bool GetKeyUp(KeyCode key) { int n; return s_mapKeyDownFrame.TryGetValue(key, out n) && n + 1 == Time.frameCount; }
    }
}
