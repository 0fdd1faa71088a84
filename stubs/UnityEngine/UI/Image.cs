// Stand-in for Unity UI (UnityEngine.UI.Image), written from this game's calls: holds its sprite and fill, draws nothing.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum FillMethod { Horizontal, Vertical }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>
        /// The shown part of the image, kept between 0 and 1.
        /// </summary>
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }

        public FillMethod fillMethod { get; set; }

        /// <summary>
        /// The side the fill starts from, as an OriginHorizontal or OriginVertical value.
        /// </summary>
        public int fillOrigin { get; set; }
    }
}
