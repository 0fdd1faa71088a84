/*
 * Sets this object's width to the furthest reach along x of the parent's active children, plus
 * padding, and keeps its height.
 */
using UnityEngine;

namespace QuickSizing
{
    [ExecuteAlways]
    public class QuickSizeToChildrenWidth : QuickSizer
    {
        public RectTransform parent;
        public bool invertX;
        public float padding;
        public string noAuxiliaryText;
        
        public override void Resize()
        {
            if (parent == null) return;
            
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null) return;

            // With no children the width is left unchanged. Each child must be a RectTransform, or
            // the cast below throws.
            if (parent.transform.childCount == 0) return;
            
            float biggestChild = 0;
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                RectTransform child = (RectTransform) parent.transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    // Example: children at x = 0 with width 100 and at x = 120 with width 50 give
                    // max(100, 170) = 170, and padding 8 makes 178. Only each child's own active
                    // flag is checked, and the result is never below padding.
                    biggestChild = Mathf.Max(
                        biggestChild,
                        child.anchoredPosition.x * (invertX ? -1 : 1) + child.sizeDelta.x);
                }
            }
            
            rectTransform.sizeDelta = new Vector2(biggestChild + padding, rectTransform.sizeDelta.y);
        }
    }
}
