/*
 * Greys out a Text by switching it to disabledColor. The original colour is stored on the first
 * Disable so Enable can restore it, and an Enable before any Disable does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuickUI
{
    public class QuickTextChanger : MonoBehaviour
    {
        public Color disabledColor;

        private Color? _normalColor;

        public void Disable()
        {
            if (!_normalColor.HasValue) {
                _normalColor = GetComponent<Text>().color;
            }
            GetComponent<Text>().color = disabledColor;
        }

        public void Enable()
        {
            if (_normalColor.HasValue) {
                GetComponent<Text>().color = _normalColor.Value;
            }
        }
    }
}
