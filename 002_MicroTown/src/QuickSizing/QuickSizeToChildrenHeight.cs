/*
 * Sets this object's height to the furthest reach along y of the parent's active children, plus
 * padding, and keeps its width.
 */
using UnityEngine;

namespace QuickSizing
{
    [ExecuteAlways]
    public class QuickSizeToChildrenHeight : QuickSizer
    {
        public RectTransform parent;
        public bool invertY;
        public float padding;
        
        public override void Resize()
        {
            if (parent == null) return;
            
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null) return;

            // With no children the height is left unchanged. Each child must be a RectTransform,
            // or the cast below throws.
            if (parent.transform.childCount == 0) return;
            
            float biggestChild = 0;
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                RectTransform child = (RectTransform) parent.transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    // Example: a child at y = -30 with height 40 and invertY set gives 30 + 40 =
                    // 70, and padding 10 then makes 80. The maximum starts at 0, so the height is
                    // never below padding.
                    biggestChild = Mathf.Max(
                        biggestChild,
                        child.anchoredPosition.y * (invertY ? -1 : 1) + child.sizeDelta.y);
                }
            }
            
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, biggestChild + padding);
        }
    }
}
