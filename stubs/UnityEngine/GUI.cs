// Stand-in for UnityEngine's immediate-mode GUI (Unity is not rebuilt): draws nothing, keeps the texts drawn in the last frame's OnGUI in GUI.DrawnLabels.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle(string strName) { }

        public static implicit operator GUIStyle(string str) { return new GUIStyle(str); }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle scrollView { get; set; } = new GUIStyle("scrollview");
    }

    public sealed class GUILayoutOption { }

    public class GUI
    {
        public static readonly List<string> DrawnLabels = new List<string>();

        public static void SetNextControlName(string name) { }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// Returns the position it was given; Unity returns the position after any scrolling the
        /// user did.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) { return scrollPosition; }
        public static void EndScrollView() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.DrawnLabels.Add(text); }

        // nobody clicks here: a toggle keeps its value
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DrawnLabels.Add(text); return value; }
    }
}

// imported by src but none of its types is used: one internal type makes the namespace exist
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}
