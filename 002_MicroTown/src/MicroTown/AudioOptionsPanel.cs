/*
 * Shows the audio settings and writes every change straight back to Options. Each time the panel
 * opens, the two toggles and two sliders are refilled from Options. Their UI callbacks then store
 * each new value as soon as it changes. Pressing Back or sending Cancel closes the panel and
 * reopens OptionsPanel.
 */
using JetBrains.Annotations;
using QuickPanel;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class AudioOptionsPanel : Panel, IInputActionReceiver
    {
        public Toggle effectToggle;
        public Slider effectVolumeSlider;
        public Toggle musicToggle;
        public Slider musicVolumeSlider;

        /// <summary>
        /// Outside gameplay the panel blocks input on both opening and closing; during gameplay it
        /// uses the inherited default.
        /// </summary>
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
                // Outside gameplay the panel appears and disappears without a fade.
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
            // Runs on every opening, so the controls always start from the stored options rather
            // than from whatever they showed last time.
            effectToggle.isOn = Options.Instance.AudioEffectsEnabled;
            effectVolumeSlider.value = Options.Instance.AudioEffectVolume;
            musicToggle.isOn = Options.Instance.AudioMusicEnabled;
            musicVolumeSlider.value = Options.Instance.AudioMusicVolume;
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

        /// <summary>
        /// Only Cancel is consumed (returns true); every other action is passed on.
        /// </summary>
        public bool ProcessInput(InputAction input)
        {
            if (input == InputAction.Cancel)
            {
                Back();
                return true;
            }

            return false;
        }

        [UsedImplicitly]
        public void EffectToggleClicked()
        {
            Options.Instance.AudioEffectsEnabled = effectToggle.isOn;
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
        }

        [UsedImplicitly]
        public void EffectVolumeChanged()
        {
            // The slider value is floored before storing, so 7.9 is saved as 7.
            Options.Instance.AudioEffectVolume = Mathf.FloorToInt(effectVolumeSlider.value);
        }

        [UsedImplicitly]
        public void MusicToggleClicked()
        {
            // Unlike EffectToggleClicked, the click sound plays here before the new setting is
            // written.
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            Options.Instance.AudioMusicEnabled = musicToggle.isOn;
        }

        [UsedImplicitly]
        public void MusicVolumeChanged()
        {
            Options.Instance.AudioMusicVolume = Mathf.FloorToInt(musicVolumeSlider.value);
        }

        [UsedImplicitly]
        public void BackClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            Back();
        }

        private void Back()
        {
            // Closing this panel and opening OptionsPanel together act as a step back to the
            // parent menu.
            RequestClosing();
            PanelManager.Instance.OpenPanel<OptionsPanel>();
        }
    }
}
