/*
 * Sets this object's sizeDelta to the target's sizeDelta plus padding on each axis. For example, a
 * 200 by 50 target with padding (20, 10) gives 220 by 60. sizeDelta equals the visible size only
 * when the anchors do not stretch.
 */
using UnityEngine;

namespace QuickSizing
{
    [ExecuteAlways]
    public class QuickSizeToTarget : QuickSizer
    {
        public RectTransform target;
        public Vector2 padding;
        
        public override void Resize()
        {
            if (target == null) return;
            
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null) return;

            RectTransform targetRectTransform = target.GetComponent<RectTransform>();
            if (targetRectTransform == null) return;
            
            rectTransform.sizeDelta = new Vector2(targetRectTransform.sizeDelta.x  + padding.x, targetRectTransform.sizeDelta.y + padding.y);
        }
    }
}
