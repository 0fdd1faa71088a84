// Stand-in for Unity UI (UnityEngine.UI.Text), written from this game's calls: holds its text and style, measures with a plain estimate, draws nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private readonly TextGenerator _layoutGenerator = new TextGenerator();

        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }

        /// <summary>
        /// The generator that the last preferredWidth or preferredHeight read measured with.
        /// </summary>
        public TextGenerator cachedTextGeneratorForLayout => _layoutGenerator;

        public float preferredWidth
        {
            get
            {
                var settings = GetGenerationSettings(Vector2.zero);
                _layoutGenerator.Measure(text, settings);
                return _layoutGenerator.GetPreferredWidth(text, settings);
            }
        }

        public float preferredHeight
        {
            get
            {
                var settings = GetGenerationSettings(new Vector2(rectTransform.rect.width, 0f));
                _layoutGenerator.Measure(text, settings);
                return _layoutGenerator.GetPreferredHeight(text, settings);
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                fontSize = fontSize,
                generationExtents = extents,
                scaleFactor = 1f
            };
        }
    }
}
