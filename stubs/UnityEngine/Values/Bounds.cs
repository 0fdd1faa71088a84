// Stand-in for Unity's engine (UnityEngine.Bounds), written from this game's calls.
using System;

namespace UnityEngine
{
    /// <summary>An axis-aligned box held as its centre and half its size.</summary>
    [Serializable]
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 size => _extents * 2f;
        public Vector3 min => _center - _extents;
        public Vector3 max => _center + _extents;
    }
}
