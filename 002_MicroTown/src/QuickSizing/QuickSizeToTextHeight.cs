/*
 * Sets this object's height to the rendered text height of a TextMeshPro label plus padding, and
 * keeps its width.
 */
using TMPro;
using UnityEngine;

namespace QuickSizing
{
    [ExecuteAlways]
    public class QuickSizeToTextHeight : QuickSizer
    {
        public TextMeshProUGUI target;
        public float padding;
        
        public override void Resize()
        {
            if (target == null) return;
            
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null) return;

            // Forces a mesh rebuild so textBounds reflects this frame's text. A negative bounds
            // height is clamped to 0.
            target.ForceMeshUpdate();
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, Mathf.Max(0, target.textBounds.size.y) + padding);
        }
    }
}
