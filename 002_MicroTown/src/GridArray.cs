/*
 * Serializable grid stored row-major in one flat array, with cell (x, y) at y × Width + x. Setting
 * Width or Height rebuilds the array through Resize, which keeps overlapping cells and fills new
 * ones with new T(). The sized constructor fills every cell the same way.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public abstract class GridArray<T> where T : new() {
    [SerializeField] private int     _width;
    [SerializeField] private int     _height;

    [SerializeField] private T[]     _items = new T[0];

    public int                       Width {
        get { return _width; }
        set {
            // Resize runs before _width changes so that it still reads the old width.
            if (_width != value) _items = Resize(_items, _width, Height, value, Height);
            _width = value;
        }
    }
    
    public int                       Height {
        get { return _height; }
        set {
            if (_height != value) _items = Resize(_items, Width, _height, Width, value);
            _height = value;
        }
    }

    public T                         this[int x, int y] {
        get { return _items[y * _width + x]; }
        // x is not checked on its own: with Width 4, (4, 0) reads cell (0, 1).
        set { _items[y * _width + x] = value; }
    }

    public                           GridArray() { }
    
    public                           GridArray(GridArray<T> source) {
        _width  = source._width;
        _height = source._height;
        // The copy shares the source's array, so cell writes show in both until either one is
        // resized.
        _items  = source._items;
    }
    
    public                           GridArray(int width, int height) {
        _width  = width;
        _height = height;
        _items  = new T[_width * _height];
        for (int i = 0; i < _items.Length; i++)
            _items[i] = new T();
    }

    [Pure]
    private static T[] Resize(T[] array, int oldWidth, int oldHeight, int newWidth, int newHeight) {
        T[] resultArray = new T[newWidth * newHeight];

        for (int i = 0; i < Mathf.Min(oldHeight, newHeight); i++) {
            for (int j = 0; j < Mathf.Min(oldWidth, newWidth); j++) {
                int oldIndex = i * oldWidth + j;
                int newIndex = i * newWidth + j;
                resultArray[newIndex] = array[oldIndex];
            }
        }

        for (int i = oldHeight; i < newHeight; i++) {
            for (int j = 0; j < newWidth; j++) {
                resultArray[i * newWidth + j] = new T();
            }
        }

        // Fills new columns in every row, redoing corner cells from the loop above; going from 2×2
        // to 3×3 copies 4 cells and fills the other 5.
        for (int i = 0; i < newHeight; i++) {
            for (int j = oldWidth; j < newWidth; j++) {
                resultArray[i * newWidth + j] = new T();
            }
        }

        return resultArray;
    }
}
