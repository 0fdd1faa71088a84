/*
 * Yes/no confirmation dialog. Show opens the panel through PanelManager and then calls Prepare,
 * which stores the ConfirmSetup and fills in the caption and description. Yes and No each play a
 * click, run their optional action and then request closing. Closing drops the stored setup.
 * Cancel input behaves exactly like No.
 */
using System;
using JetBrains.Annotations;
using QuickPanel;
using TMPro;
using UnityEngine;

namespace MicroTown
{
    public class ConfirmPanel : Panel, IInputActionReceiver
    {
        /// <summary>
        /// Set by Prepare and cleared in Closing; YesClicked and NoClicked dereference it, so they
        /// depend on Prepare having run.
        /// </summary>
        private ConfirmSetup _setup;

        public TextMeshProUGUI captionText;
        public TextMeshProUGUI descriptionText;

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

        protected override void Opening()
        {
        }

        protected override void Opened()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
        }

        protected override void Closing()
        {
            // Releases the setup and its callbacks when the panel closes.
            _setup = null;
        }

        protected override void Closed()
        {
        }

        public static void Show(ConfirmSetup setup)
        {
            // The texts are filled in on the instance that OpenPanel returns.
            PanelManager.Instance.OpenPanel<ConfirmPanel>().Prepare(setup);
        }

        [UsedImplicitly]
        public void YesClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            // A null yes action is skipped; the action runs before the panel requests closing.
            _setup.yesClicked?.Invoke();
            RequestClosing();
        }

        [UsedImplicitly]
        public void NoClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            _setup.noClicked?.Invoke();
            RequestClosing();
        }

        private void Prepare([NotNull] ConfirmSetup setup)
        {
            _setup = setup;
            captionText.text = _setup.caption;
            descriptionText.text = _setup.description;
        }

        public bool ProcessInput(InputAction input)
        {
            if (input == InputAction.Cancel)
            {
                // Cancel goes through NoClicked, so it also plays the click and runs noClicked.
                NoClicked();
                return true;
            }

            return false;
        }

        public class ConfirmSetup
        {
            [NotNull] public readonly string caption;
            [NotNull] public readonly string description;
            [CanBeNull] public readonly Action yesClicked;
            [CanBeNull] public readonly Action noClicked;

            /// <summary>
            /// The no action may be left out and defaults to null; yesClicked must be passed
            /// explicitly but may also be null.
            /// </summary>
            public ConfirmSetup([NotNull] string caption, [NotNull] string description, [CanBeNull] Action yesClicked,
                [CanBeNull] Action noClicked = null)
            {
                this.caption = caption;
                this.description = description;
                this.yesClicked = yesClicked;
                this.noClicked = noClicked;
            }
        }
    }
}
