using UnityEngine;

namespace QuickTween
{
    /// <summary>
    /// Tweens the local scale of its own transform.
    /// </summary>
    public class TweenScale : Tween
    {
        public Vector3 startValue;
        public Vector3 endValue;

        protected override void Apply(float value)
        {
            transform.localScale = startValue + (endValue - startValue) * value;
        }
    }
}
