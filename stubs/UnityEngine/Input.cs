// Stand-in for UnityEngine's Input (Unity is not rebuilt): mouse and keys as the host sets them; "Down"/"Up" hold for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public class Input
    {
        private static Vector3 s_vMousePosition = Vector3.zero;
        private static bool[] s_arrButton = new bool[3];
        private static int[] s_arrDownFrame = new int[3];
        private static int[] s_arrUpFrame = new int[3];
        private static readonly Dictionary<KeyCode, int> s_mapKeyDownFrame = new Dictionary<KeyCode, int>();

        #region Host setters
        public static void SetMousePosition(Vector3 position) { s_vMousePosition = position; }

        // the change shows in GetMouseButtonDown/Up during the next frame
        public static void SetMouseButton(int button, bool down)
        {
            if (s_arrButton[button] == down) return;
            s_arrButton[button] = down;
            if (down) s_arrDownFrame[button] = Time.frameCount + 1;
            else s_arrUpFrame[button] = Time.frameCount + 1;
        }

        // GetKeyDown on the next frame, GetKeyUp on the frame after
        public static void PressKey(KeyCode key) { s_mapKeyDownFrame[key] = Time.frameCount + 1; }

        internal static void Clear()
        {
            s_vMousePosition = Vector3.zero;
            s_arrButton = new bool[3];
            s_arrDownFrame = new int[3];
            s_arrUpFrame = new int[3];
            s_mapKeyDownFrame.Clear();
        }
        #endregion

        public static Vector3 mousePosition { get { return s_vMousePosition; } }
        public static int touchCount { get { return 0; } }
        public static bool GetMouseButton(int button) { return s_arrButton[button]; }
        public static bool GetMouseButtonDown(int button) { return s_arrDownFrame[button] == Time.frameCount && Time.frameCount > 0; }
        public static bool GetMouseButtonUp(int button) { return s_arrUpFrame[button] == Time.frameCount && Time.frameCount > 0; }

        public static bool GetKey(KeyCode key) { int n; return s_mapKeyDownFrame.TryGetValue(key, out n) && n == Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { int n; return s_mapKeyDownFrame.TryGetValue(key, out n) && n == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { int n; return s_mapKeyDownFrame.TryGetValue(key, out n) && n + 1 == Time.frameCount; }

        public static bool anyKeyDown
        {
            get
            {
                for (int i = 0; i < 3; i++) if (GetMouseButtonDown(i)) return true;
                foreach (int n in s_mapKeyDownFrame.Values) if (n == Time.frameCount) return true;
                return false;
            }
        }
    }
}
