/*
 * Shows a caption that dismisses itself once its timed animation ends. Opened subscribes to the
 * element's Finished event and plays it, and the handler then requests closing.
 */
using QuickPanel;
using QuickUI;
using TMPro;

namespace MicroTown
{
    public class LevelAnnouncementPanel : Panel
    {
        public TextMeshProUGUI captionText;

        public QuickTimedElement captionTimedElement;

        public override void Initialized()
        {
        }

        protected override void Opening()
        {
            captionText.text = "Build";
        }

        protected override void Opened()
        {
            captionTimedElement.Finished += OnCaptionFinishedAnimating;
            captionTimedElement.Play();
        }

        public override void ManagedUpdate(float deltaTime)
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
            captionTimedElement.Finished -= OnCaptionFinishedAnimating;
            captionTimedElement.Stop();
        }

        private void OnCaptionFinishedAnimating()
        {
            // Unsubscribes before closing so this handler cannot run on a later play. Closed also
            // removes it, which covers a panel closed before the animation ends.
            captionTimedElement.Finished -= OnCaptionFinishedAnimating;
            RequestClosing();
        }
    }
}
