using System;
using UnityEngine;

namespace QuickTween
{
    /// <summary>
    /// Plays from the start value to the end value over duration seconds, shaped by
    /// animationCurve, advancing once per frame. Stopped until played, and again once the end is
    /// reached or the tween is abandoned.
    /// </summary>
    public abstract class Tween : MonoBehaviour
    {
        public bool autoPlay = true;
        public AnimationCurve animationCurve;
        public float duration = 1;

        private float _elapsed;
        private float _delay;

        public bool Stopped { get; private set; } = true;

        private void Start()
        {
            if (autoPlay)
            {
                Play();
            }
        }

        private void Update()
        {
            if (Stopped) return;

            _elapsed += Time.deltaTime;
            if (_elapsed < _delay) return;

            // A duration of zero or less jumps straight to the end.
            float progress = duration > 0 ? Math.Min((_elapsed - _delay) / duration, 1f) : 1f;
            Apply(animationCurve.Evaluate(progress));
            if (progress >= 1f)
            {
                Stopped = true;
            }
        }

        /// <summary>
        /// Restarts from the start value, which is applied at once; the delay holds it there.
        /// </summary>
        public void Play(float delay = 0)
        {
            _elapsed = 0;
            _delay = delay;
            Stopped = false;
            Apply(animationCurve.Evaluate(0));
        }

        /// <summary>
        /// Stops where the tween is, without moving on to the end value.
        /// </summary>
        public void Abandon()
        {
            Stopped = true;
        }

        /// <summary>
        /// Sets the target between the start value (0) and the end value (1).
        /// </summary>
        protected abstract void Apply(float value);
    }
}
