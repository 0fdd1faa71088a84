/*
 * When enabled, applies the font manager's current font to the linked TextMeshPro text;
 * RefreshFont can also be called directly to apply it again after the font changes.
 */
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class TMPFontAdjuster : MonoBehaviour
{
    [ValidateNotNull]
    [ChildGameObjectsOnly]
    public TextMeshProUGUI text;

    private void OnEnable()
    {
        RefreshFont();
    }

    /// <summary>
    /// A missing text, manager instance or font leaves the current font in place instead of
    /// failing.
    /// </summary>
    public void RefreshFont()
    {
        if (text == null)
        {
            return;
        }

        if (MicroTown.FontManager.Instance == null)
        {
            return;
        }

        var font = MicroTown.FontManager.Instance.GetCurrentFont();
        if (font == null)
        {
            return;
        }

        text.font = font;
    }
}
