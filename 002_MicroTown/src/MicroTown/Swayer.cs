/*
 * Produces a looping sway value from an animation curve. One timer runs through a cycle every
 * swayTime seconds, and each caller reads it with its own phase delay, so callers can move out of
 * step.
 */
using UnityEngine;

namespace MicroTown {
  public class Swayer {
    private readonly AnimationCurve _swayAnimation;
    private readonly float _swayTime;
    private float _timer;

    public Swayer(AnimationCurve swayAnimation, float swayTime) {
      _swayAnimation = swayAnimation;
      _swayTime = swayTime;
      _timer = 0f;
    }

    public void ManagedUpdate() {
      _timer += Time.deltaTime / _swayTime;
      if (_timer >= 1f) {
        _timer -= 1;
      }
    }

    /// <summary>
    /// A single wrap in each direction keeps the phase in [0, 1) as long as swayDelay lies between
    /// -1 and 1.
    /// </summary>
    public float GetSway(float swayDelay) {
      var modifiedTimer = _timer + swayDelay;
      if (modifiedTimer >= 1f) {
        modifiedTimer -= 1f;
      }
      if (modifiedTimer < 0f) {
        modifiedTimer += 1f;
      }

      return GetSwayFrom(modifiedTimer);
    }

    /// <summary>
    /// The first half of the cycle plays the curve forward, stretched to 0..1, and the second half
    /// plays it again negated. For example, phase 0.25 gives Evaluate(0.5) and 0.75 gives
    /// -Evaluate(0.5).
    /// </summary>
    private float GetSwayFrom(float value) {
      if (value <= 0.5f) {
        var mappedValue = value * 2f;
        return _swayAnimation.Evaluate(mappedValue);
      } else {
        var mappedValue = (value - 0.5f) * 2f;
        return -_swayAnimation.Evaluate(mappedValue);
      }
    }
  }
}
