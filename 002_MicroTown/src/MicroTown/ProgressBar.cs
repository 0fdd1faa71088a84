/*
 * Progress bar that fills a mask image in one of four directions and writes the percentage into a
 * text label. The setters store the value and then apply it to the mask image and the label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class ProgressBar : MonoBehaviour
    {
        public Image fillImage;
        public Image maskImage;
        public TextMeshProUGUI label;
        public string text;

        public enum FillDirection { HorizontalRight, HorizontalLeft, VerticalDown, VerticalUp }

        [SerializeField]
        private FillDirection _fillDirection; public FillDirection fillDirection { get => _fillDirection; set => SetFillDirection(value); }

        [SerializeField, Range(0f, 1f)]
        private float _fillAmount; public float fillAmount { get => _fillAmount; set => SetFillAmount(value); }

        private void SetFillDirection(FillDirection value)
        {
            _fillDirection = value;
            bool horizontal = value == FillDirection.HorizontalRight || value == FillDirection.HorizontalLeft;
            maskImage.fillMethod = horizontal ? Image.FillMethod.Horizontal : Image.FillMethod.Vertical;
            // Left-filling bars start at the right edge and downward bars at the top edge; the
            // other two directions start at the left and bottom.
            maskImage.fillOrigin = horizontal
                ? (int)(value == FillDirection.HorizontalLeft ? Image.OriginHorizontal.Right : Image.OriginHorizontal.Left)
                : (int)(value == FillDirection.VerticalDown ? Image.OriginVertical.Top : Image.OriginVertical.Bottom);
            SetFillAmount(_fillAmount);
        }


        private void SetFillAmount(float value)
        {
            _fillAmount = Mathf.Max(0f, Mathf.Min(1f, value));
            maskImage.fillAmount = _fillAmount;

            // Each "%%%" in the text template is replaced with the floored percentage, so 0.456
            // shows as "45 %". With no marker in the template, the label just shows the template.
            label.text = text.Replace("%%%", Mathf.FloorToInt(_fillAmount * 100f) + " %");
        }
    }
}
