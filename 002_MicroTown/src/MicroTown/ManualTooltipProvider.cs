/*
 * Tooltip whose caption and text are set from code and formatted by CodexManager once, when set,
 * rather than on every read; visibility keeps the inherited default.
 */
using UnityEngine.UI;

namespace MicroTown
{
    public class ManualTooltipProvider : TooltipProvider
    {
        private string _caption;
        private string _text;

        public override string Caption => _caption;
        public override string Description => _text;

        public void SetCustomTooltip(string caption, string text, bool allowMultipleIcons = false)
        {
            _caption = CodexManager.Instance.GetFormattedText(caption);
            // Only the text formatting receives allowMultipleIcons; the caption uses the
            // formatter's default.
            _text = CodexManager.Instance.GetFormattedText(text, allowMultipleIcons);
        }
    }
}
