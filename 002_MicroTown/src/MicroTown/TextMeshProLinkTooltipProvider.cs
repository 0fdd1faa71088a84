/*
 * Fills a tooltip from a TextMeshPro link ID of the form Category:Designation.
 * TrySetTooltipFromLinkID clears the previous content, splits the ID at the first colon and, for a
 * known category, finds the definition whose designation text matches in the corresponding
 * DefinitionManager list. It then formats a codex tag as the caption and the definition as the
 * text. Show is true only when both are set, so malformed IDs or unknown categories hide the
 * tooltip. TextElement is taken from the same GameObject in Awake.
 */
using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace MicroTown
{
    public class TextMeshProLinkTooltipProvider : TooltipProvider
    {
        private string _caption;
        private string _text;

        /// <summary>
        /// Hides the tooltip until a link ID has produced both a caption and a text.
        /// </summary>
        public override bool Show => _caption != null && _text != null;
        public override string Caption => _caption;
        public override string Description => _text;

        public TextMeshProUGUI TextElement { get; private set; }

        private void Awake()
        {
            TextElement = GetComponent<TextMeshProUGUI>();
        }

        public void TrySetTooltipFromLinkID(string linkID)
        {
            // Reset previous tooltip
            _caption = null;
            // Cleared first, so any early return below leaves the tooltip hidden rather than
            // showing the previous link.
            _text = null;

            if (string.IsNullOrEmpty(linkID)) return;
            var splitIndex = linkID.IndexOf(':');
            // Rejects IDs without a colon (index -1) and IDs with an empty category (index 0). For
            // Item:X the index is 4, giving category Item and designation X.
            if (splitIndex <= 0) return;

            var category = linkID.Substring(0, splitIndex);
            // Everything after the first colon becomes the designation, including any further
            // colons; Tile: gives an empty designation.
            var designation = linkID.Substring(splitIndex + 1, linkID.Length - splitIndex - 1);

            // An unrecognized category matches no case and leaves both fields null.
            switch (category)
            {
                case "Tile":
                    // The caption is a codex tag with one letter per category, expanded by
                    // CodexManager.
                    _caption = CodexManager.Instance.GetFormattedText($"[T={designation}]");
                    _text =
                        CodexManager.Instance.GetFormattedText(DefinitionManager.Instance
                            .tileDefinitions.definitions.First(i => i.designation.ToString() == designation));
                    break;
                case "Item":
                    _caption = CodexManager.Instance.GetFormattedText($"[I={designation}]");
                    _text =
                        CodexManager.Instance.GetFormattedText(DefinitionManager.Instance
                            .itemDefinitions.definitions.First(i => i.designation.ToString() == designation));
                    break;
                case "Building":
                    _caption = CodexManager.Instance.GetFormattedText($"[B={designation}]");
                    _text =
                        CodexManager.Instance.GetFormattedText(DefinitionManager.Instance
                            .buildingDefinitions.definitions.First(b => b.designation.ToString() == designation));
                    break;
                case "Prop":
                    _caption = CodexManager.Instance.GetFormattedText($"[P={designation}]");
                    _text =
                        CodexManager.Instance.GetFormattedText(DefinitionManager.Instance
                            .propDefinitions.definitions.First(p => p.designation.ToString() == designation));
                    break;
                case "Unit":
                    _caption = CodexManager.Instance.GetFormattedText($"[U={designation}]");
                    _text =
                        CodexManager.Instance.GetFormattedText(DefinitionManager.Instance
                            .unitDefinitions.definitions.First(p => p.designation.ToString() == designation));
                    break;
                case "Road":
                    _caption = CodexManager.Instance.GetFormattedText($"[R={designation}]");
                    _text =
                        CodexManager.Instance.GetFormattedText(DefinitionManager.Instance
                            .roadDefinitions.definitions.First(r => r.designation.ToString() == designation));
                    break;
                case "Tech":
                    _caption = CodexManager.Instance.GetFormattedText($"[K={designation}]");
                    _text =
                        CodexManager.Instance.GetFormattedText(DefinitionManager.Instance
                            .techDefinitions.definitions.First(r => r.designation.ToString() == designation));
                    break;
            }
        }
    }
}
