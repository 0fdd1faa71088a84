/*
 * Main menu that starts a new game, opens the load or options panels, or quits after confirmation.
 * Each navigation button plays the click sound, requests this panel's closing and opens the target
 * panel.
 */
using JetBrains.Annotations;
using QuickPanel;
using TMPro;
using UnityEngine;

namespace MicroTown
{
	public class MainMenuPanel : Panel
	{
		public RectTransform continueButton;
		public TextMeshProUGUI versionText;

		/// <summary>
		/// Outside gameplay the menu appears without fading; during gameplay the default fade
		/// applies.
		/// </summary>
		public override PanelFader.FadingSetup FadingSetup =>
			!Game.Instance.InGameplay ? PanelFader.FadingSetup.DontFade : defaultFadingSetup;

		public override void Initialized()
		{
		}

		public override void ManagedUpdate(float deltaTime)
		{
		}

		protected override void Opening()
		{
			// Each opening hides the continue button and writes the version as "v. " followed by
			// Application.version.
			continueButton.Hide();
			versionText.text = "v. " + Application.version;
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
		public void PlayClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<NewGamePanel>();
		}

		[UsedImplicitly]
		public void ResumeClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
		}

		[UsedImplicitly]
		public void LoadClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<LoadMenuPanel>();
		}

		[UsedImplicitly]
		public void OptionsClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<OptionsPanel>();
		}

		[UsedImplicitly]
		public void ExitClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			// Quitting happens only if the player confirms; Application.Quit has no effect inside
			// the Unity editor.
			ConfirmPanel.Show(new ConfirmPanel.ConfirmSetup("Exit?", "Do you want to quit the game?", QuitConfirmYesCallback));
		}

		private void PlayConfirmYesCallback()
		{
			RequestClosing();
		}

		private void QuitConfirmYesCallback()
		{
			Application.Quit();
		}
	}
}
