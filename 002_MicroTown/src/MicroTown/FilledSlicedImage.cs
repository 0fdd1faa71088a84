/*
 * Shows a sprite through two images that share it, with the mask image's fill deciding how much of
 * it can be seen. The property setters push each change straight into the images, while the
 * serialized backing fields keep the values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace MicroTown
{
    public class FilledSlicedImage : MonoBehaviour
    {
        public Image fillImage;
        public Image maskImage;

        [SerializeField, FormerlySerializedAs("sprite")]
        private Sprite _sprite; public Sprite sprite { get => _sprite; set => SetSprite(value); }

        public enum FillDirection { HorizontalRight, HorizontalLeft }

        [SerializeField]
        private FillDirection _fillDirection; public FillDirection fillDirection { get => _fillDirection; set => SetFillDirection(value); }

        [SerializeField, Range(0f, 1f)]
        private float _fillAmount; public float fillAmount { get => _fillAmount; set => SetFillAmount(value); }

        private void SetFillDirection(FillDirection value)
        {
            _fillDirection = value;
            // HorizontalLeft sets the fill origin to the right edge, so the bar grows leftward;
            // HorizontalRight starts from the left edge.
            maskImage.fillOrigin = (int)(value == FillDirection.HorizontalLeft ? Image.OriginHorizontal.Right : Image.OriginHorizontal.Left);
            // Reapplies the current amount after the direction is set on the mask.
            SetFillAmount(_fillAmount);
        }

        private void SetFillAmount(float value)
        {
            // The value is clamped to 0..1 before it is stored, so 1.3 becomes 1 and -0.2 becomes
            // 0.
            _fillAmount = Mathf.Max(0f, Mathf.Min(1f, value));
            maskImage.fillAmount = _fillAmount;
        }

        private void SetSprite(Sprite newSprite)
        {
            _sprite = newSprite;
            fillImage.sprite = newSprite;
            maskImage.sprite = newSprite;
        }
    }
}
