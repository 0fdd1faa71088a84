/*
 * Shows the world manager's upgrade summary text when opened and clears that summary when closed.
 * Cancel or the close button closes the panel.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using TMPro;

namespace MicroTown
{
    public class UpgradeSummaryPanel : Panel, IInputActionReceiver, IGameplayInputBlockingPanel
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI text;

        public override void Initialized()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
        }

        protected override void Opening()
        {
            // Reads the summary when the panel opens, so the summary must be set before opening.
            text.text = WorldManager.Instance.UpgradeSummary.GetText();
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
            WorldManager.Instance.UpgradeSummary = null;
        }

        public bool ProcessInput(InputAction input)
        {
            // Cancel closes the panel like the button does and marks the input handled.
            if (input == InputAction.Cancel)
            {
                CloseClicked();
                return true;
            }

            return false;
        }

        [UsedImplicitly]
        public void CloseClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            RequestClosing();
        }
    }
}
