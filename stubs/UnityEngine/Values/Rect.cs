// Stand-in for Unity's engine (UnityEngine.Rect), written from this game's calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Rect source) : this(source._x, source._y, source._width, source._height)
        {
        }

        /// <summary>
        /// In this stub x, y, xMax and yMax are read-only, unlike Unity, where they can be set.
        /// </summary>
        public float x => _x;
        public float y => _y;
        public float width { get => _width; set => _width = value; }
        public float height { get => _height; set => _height = value; }
        public float xMax => _x + _width;
        public float yMax => _y + _height;

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
    }
}
