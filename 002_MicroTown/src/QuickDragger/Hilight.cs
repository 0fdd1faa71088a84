/*
 * Shows or hides a highlight container and tints its frame white: alpha 0.2 for a plain highlight
 * and 0.6 for an accent. Deaccent puts the alpha back to 0.2, and Unhilite only hides the
 * container, so the next Hilite restores the tint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickDragger
{
    public class Hilight : MonoBehaviour
    {
        public RectTransform container;
        public Image frameImage;

        public void Hilite()
        {
            container.gameObject.SetActive(true);
            frameImage.color = new Color(1, 1, 1, .2f);
        }

        public void Unhilite()
        {
            container.gameObject.SetActive(false);
        }

        public void Accent()
        {
            frameImage.color = new Color(1, 1, 1, .6f);
        }

        public void Deaccent()
        {
            frameImage.color = new Color(1, 1, 1, .2f);
        }
    }
}
