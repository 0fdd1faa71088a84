// Stand-in for Unity's text generation (UnityEngine.Font, TextAnchor, TextGenerator, TextGenerationSettings), written from this game's calls: sizes are a plain estimate, no glyphs are made.
using UnityEngine.UI;

namespace UnityEngine
{
    public class Font : Object
    {
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        /// <summary>Width to wrap at in x; 0 wraps nothing.</summary>
        public Vector2 generationExtents;
        public float scaleFactor;
    }

    public class TextGenerator
    {
        /// <summary>
        /// Lines of the text last measured; 0 before any measure and for empty text.
        /// </summary>
        public int lineCount { get; private set; }

        internal void Measure(string str, TextGenerationSettings settings)
        {
            lineCount = TextSizeEstimate.LineCount(str, settings.fontSize, settings.generationExtents.x);
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            return TextSizeEstimate.Width(str, settings.fontSize);
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return TextSizeEstimate.Height(str, settings.fontSize, settings.generationExtents.x);
        }
    }
}
