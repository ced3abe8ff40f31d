// Stand-in for UnityEngine's immediate-mode GUI (GUI.Label, GUIStyle, GUIStyleState,
// TextAnchor). Nothing is drawn; the labels given are kept in GUI.labels for the start.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUI
    {
        // Texts of the labels drawn since the start last cleared the list (when it calls OnGUI).
        internal static readonly List<string> labels = new List<string>();


        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }
}
