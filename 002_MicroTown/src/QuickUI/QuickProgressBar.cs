/*
 * Animates a UI progress bar toward a target fraction. SetProgress stores a target clamped to
 * 0..1, and each Update eases the shown value toward it and pushes that value into the fill image
 * and the optional slider marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickUI
{
    public class QuickProgressBar : MonoBehaviour
    {
        public float fillSpeed = 1;
        public Image fill;
        public RectTransform slider;
        private float _currentValue;
        private float _targetValue;

        private void Update()
        {
            // Each frame closes the fraction fillSpeed × deltaTime of the remaining gap, e.g.
            // speed 1 at 0.02 s moves 2% of the way.
            _currentValue = Mathf.Lerp(_currentValue, _targetValue, fillSpeed * Time.deltaTime);
            UpdateVisuals();
        }

        public void SetProgress(float newValue, bool snap = false)
        {
            _targetValue = Mathf.Clamp(newValue, 0f, 1f);
            if (snap) {
                _currentValue = _targetValue;
                UpdateVisuals();
            }
        }

        private void UpdateVisuals()
        {
            fill.fillAmount = _currentValue;
            if (slider != null) {
                // The marker's x is the parent's width times the fraction, so the parent must
                // carry a RectTransform.
                slider.anchoredPosition = new Vector2(
                    slider.parent.GetComponent<RectTransform>().sizeDelta.x * _currentValue,
                    slider.anchoredPosition.y);
            }
        }
    }
}
