using UnityEngine;

namespace QuickTween
{
    /// <summary>
    /// Tweens the alpha of the CanvasGroup on the same object.
    /// </summary>
    public class TweenFloatOpacity : Tween
    {
        public float startValue;
        public float endValue;

        protected override void Apply(float value)
        {
            GetComponent<CanvasGroup>().alpha = startValue + (endValue - startValue) * value;
        }
    }
}
