/*
 * Swaps the sprite on this object's Image between normal, selected and activated looks. The normal
 * sprite is captured lazily on the first Select or Activate, so Deselect changes nothing until one
 * of those has run. A null selected or activated sprite leaves the current sprite in place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickUI
{
    public class QuickSpriteSwapper : MonoBehaviour
    {
        public Sprite selectedSprite;
        public Sprite activatedSprite;

        private Sprite _normalSprite;
        
        public void Select()
        {
            if (_normalSprite == null) {
                _normalSprite = GetComponent<Image>().sprite;
            }
            if (selectedSprite != null) {
                GetComponent<Image>().sprite = selectedSprite;
            }
        }

        public void Activate()
        {
            if (_normalSprite == null) {
                _normalSprite = GetComponent<Image>().sprite;
            }
            if (activatedSprite != null) {
                GetComponent<Image>().sprite = activatedSprite;
            }
        }

        public void Deselect()
        {
            if (_normalSprite != null) {
                GetComponent<Image>().sprite = _normalSprite;
            }
        }

        /// <summary>
        /// Deactivate returns to the selected sprite, not the normal one.
        /// </summary>
        public void Deactivate()
        {
            if (selectedSprite != null) {
                GetComponent<Image>().sprite = selectedSprite;
            }
        }
    }
}
