// Stand-in for Unity UI and TextMeshPro text layout, written from this game's calls: a plain size estimate, each glyph half the font size wide and each line one font size high.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    internal static class TextSizeEstimate
    {
        private static readonly Regex Tags = new Regex("<[^>]*>");

        private static string[] Lines(string text)
        {
            return Tags.Replace(text, "").Split('\n');
        }

        public static float Width(string text, float fontSize)
        {
            if (string.IsNullOrEmpty(text))
                return 0f;

            var widest = 0;
            foreach (var line in Lines(text))
                widest = Math.Max(widest, line.Length);
            return widest * fontSize * 0.5f;
        }

        /// <summary>
        /// Lines after wrapping at wrapWidth; 0 or less wraps nothing. Empty text has no lines.
        /// </summary>
        public static int LineCount(string text, float fontSize, float wrapWidth)
        {
            if (string.IsNullOrEmpty(text))
                return 0;

            var count = 0;
            foreach (var line in Lines(text))
            {
                var width = line.Length * fontSize * 0.5f;
                count += wrapWidth > 0f ? Math.Max(1, (int) Math.Ceiling(width / wrapWidth)) : 1;
            }
            return count;
        }

        public static float Height(string text, float fontSize, float wrapWidth)
        {
            return LineCount(text, fontSize, wrapWidth) * fontSize;
        }
    }
}
