// Stand-in for Unity's engine (UnityEngine.GUI, GUILayout, GUISkin, GUIStyle, RectOffset), written from this game's calls.
namespace UnityEngine
{
    /// <summary>Immediate-mode GUI calls that hold their values and draw nothing.</summary>
    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();

        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style)
        {
        }

        public static void Space(float pixels)
        {
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            padding = other.padding;
            margin = other.margin;
        }

        public int fontSize { get; set; }

        public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);

        public RectOffset margin { get; set; } = new RectOffset(0, 0, 0, 0);
    }

    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom)
        {
        }
    }
}
