using UnityEngine;

namespace QuickStyler
{
    /// <summary>
    /// A shared text style preset that QuickTextStyling copies onto a Text. An outline of zero or
    /// less means no outline.
    /// </summary>
    public class QuickTextStyle : ScriptableObject
    {
        public Font font;
        public int size;
        public TextAnchor alignment;
        public Color color;
        public float outline;
        public Color outlineColor;
    }
}
