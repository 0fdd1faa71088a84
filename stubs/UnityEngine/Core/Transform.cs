// Stand-in for Unity's engine (UnityEngine.Transform), written from this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of a GameObject, relative to its parent, and the hierarchy of
    /// children. World values are worked out through the parents.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);

        public Transform parent => _parent;

        public int childCount => children.Count;

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws UnityException ("Transform child out of bounds").
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (var p = parent; p != null; p = p._parent)
                if (p == this) return; // a transform can't become its own descendant
            var wasActive = gameObject.activeInHierarchy;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            _parent?.children.Remove(this);
            _parent = parent;
            _parent?.children.Add(this);
            if (worldPositionStays) SetWorld(worldPosition, worldRotation, worldScale);
            var isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                if (isActive) EngineLoop.Activate(gameObject);
                else EngineLoop.Deactivate(gameObject);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place in this stub, while Unity reorders it among its
            // scene's root objects.
            if (_parent == null) return;
            var siblings = _parent.children;
            siblings.Remove(this);
            if (index < 0) index = 0;
            if (index > siblings.Count) index = siblings.Count;
            siblings.Insert(index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 localPosition
        {
            get => LocalPositionCore;
            set => LocalPositionCore = value;
        }

        // RectTransform keeps its position as anchoredPosition and works this out from it.
        internal virtual Vector3 LocalPositionCore
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Vector3 position
        {
            get => _parent != null ? _parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        /// <summary>
        /// Write-only in this stub, as is eulerAngles below, whereas Unity's can also be read.
        /// </summary>
        public Vector3 localEulerAngles
        {
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 eulerAngles
        {
            set
            {
                var parentRotation = _parent != null ? _parent.rotation : Quaternion.identity;
                _localRotation = Inverse(parentRotation) * Quaternion.Euler(value);
            }
        }

        /// <summary>
        /// Internal and read-only here, while Unity's rotation is public and settable.
        /// </summary>
        internal Quaternion rotation => _parent != null ? _parent.rotation * _localRotation : _localRotation;

        internal Vector3 lossyScale
        {
            // Multiplies the parents' scales axis by axis and ignores their rotation, while
            // Unity's lossyScale takes rotation into account, so the two differ under a rotated
            // parent with non-uniform scale.
            get
            {
                if (_parent == null) return _localScale;
                var p = _parent.lossyScale;
                return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var scaled = new Vector3(position.x * _localScale.x, position.y * _localScale.y, position.z * _localScale.z);
            var inParent = localPosition + _localRotation * scaled;
            return _parent != null ? _parent.TransformPoint(inParent) : inParent;
        }

        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            var inParent = _parent != null ? _parent.InverseTransformPoint(position) : position;
            var unrotated = Inverse(_localRotation) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, _localScale.x), Divide(unrotated.y, _localScale.y), Divide(unrotated.z, _localScale.z));
        }

        // Sets the local values so that the world ones come out as given.
        internal void SetWorld(Vector3 worldPosition, Quaternion worldRotation, Vector3 worldScale)
        {
            var parentRotation = _parent != null ? _parent.rotation : Quaternion.identity;
            _localRotation = Inverse(parentRotation) * worldRotation;
            localPosition = _parent != null ? _parent.InverseTransformPoint(worldPosition) : worldPosition;
            var parentScale = _parent != null ? _parent.lossyScale : new Vector3(1f, 1f, 1f);
            _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
        }

        // Copies the local values onto a clone or a replacing transform.
        internal virtual void CopyLocalValuesTo(Transform other)
        {
            other.LocalPositionCore = LocalPositionCore;
            other._localRotation = _localRotation;
            other._localScale = _localScale;
        }

        // Puts a transform in the hierarchy without any message or value change (Instantiate,
        // transform replacement).
        internal void SetParentQuietly(Transform parent, int index = -1)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            if (_parent == null) return;
            if (index < 0 || index > _parent.children.Count) _parent.children.Add(this);
            else _parent.children.Insert(index, this);
        }

        private static Quaternion Inverse(Quaternion q)
        {
            var n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f) return Quaternion.identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;
    }
}
