/*
 * Static controls information page opened from the options menu, with no per-frame work. Cancel
 * input or the Back button closes it and reopens OptionsPanel. Outside gameplay it blocks input on
 * opening and closing and does not fade.
 */
using JetBrains.Annotations;
using QuickPanel;

namespace MicroTown
{
    public class ControlsInfoPanel : Panel, IInputActionReceiver
    {
        public override PanelBlocker.BlockingSetup BlockingSetup
        {
            get
            {
                // Outside gameplay the panel blocks on both opening and closing; during gameplay
                // it uses the inherited default.
                if (!Game.Instance.InGameplay) return PanelBlocker.BlockingSetup.OnOpenAndClose;
                return defaultBlockingSetup;
            }
        }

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

        public bool ProcessInput(InputAction input)
        {
            // Only Cancel is consumed; other actions return false and stay unhandled here.
            if (input == InputAction.Cancel)
            {
                Back();
                return true;
            }

            return false;
        }

        [UsedImplicitly]
        public void BackClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            Back();
        }

        private void Back()
        {
            // Reopening OptionsPanel after closing makes this panel a child page of the options
            // menu.
            RequestClosing();
            PanelManager.Instance.OpenPanel<OptionsPanel>();
        }
    }
}
