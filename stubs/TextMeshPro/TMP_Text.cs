// Stand-in for TextMeshPro (TMPro.TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_LinkInfo), written from this game's calls: holds its text and style, measures with a plain estimate, draws nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        private static readonly Regex LinkTag = new Regex("<link=\"?([^\">]*)\"?>");

        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; } = 36f;

        /// <summary>
        /// The links tagged in the text, in order of appearance.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                if (!string.IsNullOrEmpty(text))
                {
                    foreach (Match match in LinkTag.Matches(text))
                        links.Add(new TMP_LinkInfo(match.Groups[1].Value));
                }
                return new TMP_TextInfo { linkInfo = links.ToArray() };
            }
        }

        /// <summary>
        /// Estimated size of the text, wrapped at the rect's width; zero for empty text.
        /// </summary>
        public Bounds textBounds
        {
            get
            {
                var wrapWidth = rectTransform.rect.width;
                var width = TextSizeEstimate.Width(text, fontSize);
                if (wrapWidth > 0f && width > wrapWidth)
                    width = wrapWidth;
                var height = TextSizeEstimate.Height(text, fontSize, wrapWidth);
                return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
            }
        }

        /// <summary>
        /// Sizes are measured when read, so there is nothing to rebuild.
        /// </summary>
        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;
    }

    public struct TMP_LinkInfo
    {
        private readonly string _linkId;

        public TMP_LinkInfo(string linkId)
        {
            _linkId = linkId;
        }

        public string GetLinkID()
        {
            return _linkId;
        }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// Nothing is drawn, so no point lies over a link: always -1.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
