/*
 * Thin wrapper around a ControlActionsDisplay. It forwards initialization, per-frame updates, the
 * refresh on opening and all input to that display. It has no Back handling of its own, so whether
 * Cancel leaves the panel depends entirely on the display.
 */
using JetBrains.Annotations;
using QuickPanel;

namespace MicroTown
{
    public class ControlsOptionsPanel : Panel, IInputActionReceiver
    {
        public ControlActionsDisplay actionsDisplay;

        public override PanelBlocker.BlockingSetup BlockingSetup
        {
            get
            {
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
            // Called once, when the panel is initialized, before any opening.
            actionsDisplay.Initialize();
        }

        public override void ManagedUpdate(float deltaTime)
        {
            actionsDisplay.ManagedUpdate(deltaTime);
        }

        protected override void Opening()
        {
            // Refreshes the display on every opening so it reflects the current control actions.
            actionsDisplay.Display();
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
            // The return value says whether the display consumed the input.
            return actionsDisplay.ProcessInput(input);
        }
    }
}
