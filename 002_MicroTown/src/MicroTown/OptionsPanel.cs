/*
 * Options hub that sends the player to the graphics, audio, controls, gameplay or credits
 * sub-panels, each by closing itself and opening the target. Leaving through Cancel or the back
 * button saves the profile, then returns to the pause menu if a game is paused, or to the main
 * menu otherwise.
 */
using JetBrains.Annotations;
using QuickPanel;

namespace MicroTown
{
	public class OptionsPanel : Panel, IInputActionReceiver
	{
		/// <summary>
		/// Outside gameplay the panel blocks input while opening and closing and does not fade;
		/// during gameplay the default setups apply.
		/// </summary>
		public override PanelBlocker.BlockingSetup BlockingSetup => 
			!Game.Instance.InGameplay ? PanelBlocker.BlockingSetup.OnOpenAndClose : defaultBlockingSetup;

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
			switch (input)
			{
				case InputAction.Cancel: Back(); return true;
			}
			return false;
		}

		private void Back()
		{
			// The profile is saved on every exit through Back, with OptionsChanged as the reason,
			// before the panels switch.
			Game.Instance.SaveProfile(SaveableGameSystem.SaveReason.OptionsChanged);
			PanelManager.Instance.ClosePanel<OptionsPanel>();
			if (Game.Instance.Paused)
			{
				PanelManager.Instance.OpenPanel<PauseMenuPanel>();
			}
			else
			{
				PanelManager.Instance.OpenPanel<MainMenuPanel>();
			}
		}

		/// <summary>
		/// Each sub-panel button follows the same sequence: click sound, request closing, then open
		/// the target panel.
		/// </summary>
		[UsedImplicitly]
		public void GraphicsClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<GraphicsOptionsPanel>();
		}

		[UsedImplicitly]
		public void AudioClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<AudioOptionsPanel>();
		}

		[UsedImplicitly]
		public void ControlsClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<ControlsInfoPanel>();
		}

		[UsedImplicitly]
		public void GameplayClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<GameplayOptionsPanel>();
		}
		
		[UsedImplicitly]
		public void CreditsClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<CreditsPanel>();
		}

		[UsedImplicitly]
		public void BackClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			Back();
		}
	}
}
