/*
 * Makes a UI element both a drag source and a drop target for the QuickDragger singleton, and
 * registers it with that singleton while the element is enabled. Permission to drag or drop comes
 * from subscriber callbacks and is refused when nobody subscribes. A finished drop is reported
 * through an event that carries the dragged source. Highlight calls pass through to an optional
 * Hilight.
 */
using System;
using UnityEngine;

namespace QuickDragger
{
    public class QuickDraggable : MonoBehaviour
    {
        public RectTransform draggableContainer;
        public Hilight dragHilight;

        public event Func<bool> CanDragNowCheck;
        public event Func<QuickDraggable, bool> CanDropNowCheck;

        public event Action<QuickDraggable> DropComplete;

        private void Awake()
        {
            Unhilite();
        }

        private void OnEnable()
        {
            // QuickDragger.Instance is set in QuickDragger.Awake, so a draggable enabled before
            // that runs is skipped here and never registered.
            if (QuickDragger.Instance != null)
            {
                QuickDragger.Instance.RegisterDraggable(this);
            }
        }

        private void OnDisable()
        {
            if (QuickDragger.Instance != null)
            {
                QuickDragger.Instance.UnregisterDraggable(this);
            }
        }

        public bool CanDragNow()
        {
            // With several subscribers only the last one's return value counts, because that is
            // how a multicast Func works.
            if (CanDragNowCheck == null) return false;
            return CanDragNowCheck();
        }

        public bool CanDropNow(QuickDraggable source)
        {
            if (CanDropNowCheck == null) return false;
            return CanDropNowCheck(source);
        }

        public void Drop(QuickDraggable source)
        {
            DropComplete?.Invoke(source);
        }

        public void Hilite()
        {
            if (dragHilight != null)
            {
                dragHilight.Hilite();
            }
        }

        public void Unhilite()
        {
            if (dragHilight != null)
            {
                dragHilight.Unhilite();
            }
        }

        public void Accent()
        {
            if (dragHilight != null)
            {
                dragHilight.Accent();
            }
        }

        public void Deaccent()
        {
            if (dragHilight != null)
            {
                dragHilight.Deaccent();
            }
        }
    }
}
