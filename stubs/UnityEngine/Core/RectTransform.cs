// Stand-in for Unity's engine (UnityEngine.RectTransform), written from this game's calls.
namespace UnityEngine
{
    /// <summary>
    /// The transform of a UI object: a rectangle placed by anchors (fractions of the parent's
    /// rectangle), a pivot, a size delta and an anchored position. No layout pass runs; the
    /// rectangle is worked out when read.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchoredPosition = Vector2.zero;
        private float _z;

        public Vector2 anchoredPosition
        {
            get => _anchoredPosition;
            set => _anchoredPosition = value;
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get
            {
                var size = Size;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size
        {
            get
            {
                var parentRect = parent as RectTransform;
                if (parentRect == null) return sizeDelta;
                var parentSize = parentRect.Size;
                return new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x,
                    sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y);
            }
        }

        // The point of the parent's rectangle that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                var parentRect = parent as RectTransform;
                if (parentRect == null) return Vector2.zero;
                var r = parentRect.rect;
                var ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
                var ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
                return new Vector2(r.x + ax * r.width, r.y + ay * r.height);
            }
        }

        internal override Vector3 LocalPositionCore
        {
            get
            {
                var reference = AnchorReference;
                return new Vector3(reference.x + _anchoredPosition.x, reference.y + _anchoredPosition.y, _z);
            }
            set
            {
                var reference = AnchorReference;
                _anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                _z = value.z;
            }
        }

        internal override void CopyLocalValuesTo(Transform other)
        {
            base.CopyLocalValuesTo(other);
            if (!(other is RectTransform rt)) return;
            rt._anchoredPosition = _anchoredPosition;
            rt._z = _z;
            rt.sizeDelta = sizeDelta;
            rt.pivot = pivot;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
        }
    }
}
