/*
 * Angle helpers in radians: AngleBetween returns the signed difference a − b, wrapped into range
 * by NormalizeTo180.
 */
using JetBrains.Annotations;
using UnityEngine;

public static class AngleUtils {
    [Pure] public static float AngleBetween    (float a, float b) {
        float result = a - b;
        result = NormalizeTo180(result);

        if (result >= Mathf.PI) result = 2 * Mathf.PI - result;
        // An exact -π becomes π, so results lie in (-π, π]; for example, a = 3 and b = -3 give 6,
        // which wraps to about -0.28.
        if (result <= -Mathf.PI) result += 2 * Mathf.PI;

        return result;
    }
    
    [Pure] public static float NormalizeTo180  (float angle) {
        while (angle >  Mathf.PI) { angle -= 2 * Mathf.PI; }
        while (angle < -Mathf.PI) { angle += 2 * Mathf.PI; }
        return angle;
    }
}
