/*
 * Rocks the transform around z on a cosine wave each frame: swaySpeed is cycles per second,
 * swayDegrees the amplitude, swayOffsetDegrees the phase; x and y rotation are reset to zero.
 */
using UnityEngine;

public class FancySway : FancyTween {
    public float               swayDegrees       = 3f;
    public float               swaySpeed         = 1f;
    public float               swayOffsetDegrees = 0f;

    public                void Update           () {
        // 2pi = 360 degrees
        float _currentSway  = Mathf.Cos(Time.time * Mathf.PI * 2 * swaySpeed + swayOffsetDegrees * Mathf.Deg2Rad);
        transform.eulerAngles = new Vector3(0, 0f, _currentSway * swayDegrees);
    }
}
