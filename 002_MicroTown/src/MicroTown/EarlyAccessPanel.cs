/*
 * Notice panel with a single Continue action. It overrides only fading, which is skipped outside
 * gameplay, and keeps the inherited blocking setup.
 */
using JetBrains.Annotations;
using QuickPanel;

namespace MicroTown
{
    public class EarlyAccessPanel : Panel, IInputActionReceiver
    {
        public override PanelFader.FadingSetup FadingSetup
        {
            get
            {
                if (!Game.Instance.InGameplay) return PanelFader.FadingSetup.DontFade;
                return defaultFadingSetup;
            }
        }

        public override void Initialized()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
        }

        protected override void Opening()
        {
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
        }

        [UsedImplicitly]
        public void ContinueClicked()
        {
            // Continue closes this panel and then opens SocialsPanel followed by PatchNotePanel,
            // in that order.
            RequestClosing();
            PanelManager.Instance.OpenPanel<SocialsPanel>();
            PanelManager.Instance.OpenPanel<PatchNotePanel>();
        }

        public bool ProcessInput(InputAction input)
        {
            // Both Cancel and Submit only close this panel and skip the panels that Continue
            // opens.
            if (input == InputAction.Cancel || input == InputAction.Sumbit)
            {
                RequestClosing();
                return true;
            }

            return false;
        }
    }
}
