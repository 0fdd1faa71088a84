/*
 * Tooltip whose caption and description come from callbacks run on every read. It shows only while
 * both callbacks are set.
 */
using System;

namespace MicroTown
{
    public class CallbackTooltipProvider : TooltipProvider
    {
        private Func<string> _captionCallback;
        private Func<string> _descriptionCallback;

        public override bool Show
        {
            get => _captionCallback != null && _descriptionCallback != null;
            // The setter discards its value, so visibility depends only on which callbacks are
            // set.
            set { }
        }

        /// <summary>
        /// A missing callback, or one that returns null, yields an empty string.
        /// </summary>
        public override string Caption => _captionCallback?.Invoke() ?? "";
        public override string Description => _descriptionCallback?.Invoke() ?? "";

        public void SetCallbacks(Func<string> captionCallback, Func<string> descriptionCallback)
        {
            Show = true;
            _captionCallback = captionCallback;
            _descriptionCallback = descriptionCallback;
        }

        public void CancelCallbacks()
        {
            Show = false;
            _captionCallback = null;
            _descriptionCallback = null;
        }
    }
}
