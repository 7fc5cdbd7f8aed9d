// Stand-in for Unity's immediate-mode GUI (UnityEngine GUI, GUIStyle, GUIStyleState, TextAnchor): nothing is drawn; the labels of the latest frame that drew any are kept in GUI.Labels.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static readonly List<string> Labels = new List<string>();
        private static float frame = -1f;

        static GUI()
        {
            Engine.Resetting += () =>
            {
                Labels.Clear();
                frame = -1f;
            };
        }

        public static void Label(Rect position, string text)
        {
            Label(position, text, null);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            // A new frame's drawing replaces the last one's.
            if (frame != Time.unscaledTime)
            {
                Labels.Clear();
                frame = Time.unscaledTime;
            }
            Labels.Add(text);
        }
    }
}
