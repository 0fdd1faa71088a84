/*
 * Copies font, size, alignment and color from a QuickTextStyle onto the legacy UI Text on the same
 * object. It also adds, updates or removes an Outline to match the style's outline width. It does
 * nothing when the style or the Text is absent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickStyler
{
    public class QuickTextStyling : QuickStyling
    {
        public QuickTextStyle style;
        
        protected override void Prepare()
        {
            return;
        }

        protected override void Apply()
        {
            if (style == null) return;
            
            Text text = GetComponent<Text>();
            if (text == null) return;
            
            text.font = style.font;
            text.fontSize = style.size;
            text.alignment = style.alignment;
            text.color = style.color;

            if (style.outline > 0)
            {
                Outline outline = GetComponent<Outline>();
                if (outline == null) outline = gameObject.AddComponent<Outline>();
                outline.effectColor = style.outlineColor;
                // Example: an outline of 2 gives effectDistance (2, -2), which offsets the outline
                // right and down.
                outline.effectDistance = new Vector2(style.outline, -style.outline);
            }
            else
            {
                Outline outline = GetComponent<Outline>();
                if (outline != null)
                {
                    // DestroyImmediate removes the component at once, rather than at the end of
                    // the frame as Destroy would.
                    DestroyImmediate(outline);
                }
            }
        }
    }
}
