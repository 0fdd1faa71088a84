/*
 * Resizes a grid stored row-major in a flat array, keeping each overlapping cell at the same row
 * and column; new cells stay default(T).
 */
using JetBrains.Annotations;
using UnityEngine;

public static class ArrayExtensions {
    [Pure]
    public static T[]                           DimensionAwareResize<T>(this T[] array, int oldWidth, int oldHeight, int newWidth, int newHeight) {
        T[] resultArray = new T[newWidth * newHeight];

        for (int i = 0; i < Mathf.Min(oldHeight, newHeight); i++) {
            for (int j = 0; j < Mathf.Min(oldWidth, newWidth); j++) {
                // Example: going from 3×2 to 2×3 copies columns 0–1 of rows 0–1, while row 2 keeps
                // default values.
                int oldIndex = i * oldWidth + j;
                int newIndex = i * newWidth + j;
                resultArray[newIndex] = array[oldIndex];
            }
        }

        return resultArray;
    }
}
