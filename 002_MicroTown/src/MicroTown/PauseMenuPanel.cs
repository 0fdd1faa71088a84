/*
 * In-game pause menu for resuming, saving, loading, opening options or abandoning to the main
 * menu. The pause key, polled each frame in ManagedUpdate, and the resume button both close the
 * panel and resume the game. Save, load and options each close this panel and open their own;
 * their back actions return here while the game is paused.
 */
using JetBrains.Annotations;
using QuickPanel;

namespace MicroTown
{
	public class PauseMenuPanel : Panel
	{
		public override void Initialized()
		{
		}

		public override void ManagedUpdate(float deltaTime)
		{
			if (ControlsManager.Instance.IsButtonDown(ControlsManager.Action.PauseMenu))
			{
				RequestClosing();
				Game.Instance.Resume();
			}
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
		public void ResumeClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			Game.Instance.Resume();
		}

		[UsedImplicitly]
		public void SaveClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			RequestClosing();
			PanelManager.Instance.OpenPanel<SaveMenuPanel>();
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
		public void MainMenuClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			ConfirmPanel.Show(new ConfirmPanel.ConfirmSetup("Abandon?", "Do you want abandon the game and return to main menu?", MainMenuConfirmYesCallback, MainMenuConfirmNoCallback));
		}

		/// <summary>
		/// Stops the game as abandoned, then rebuilds the main-menu screen with its socials and
		/// patch-note side panels. The load and new-game panels close those side panels again when
		/// play starts.
		/// </summary>
		private void MainMenuConfirmYesCallback()
		{
			Game.Instance.StopPlaying(Game.GameStopResult.Abandon);
			PanelManager.Instance.ClosePanel<PauseMenuPanel>();
			PanelManager.Instance.OpenPanel<MainMenuPanel>();
			PanelManager.Instance.OpenPanel<SocialsPanel>();
			PanelManager.Instance.OpenPanel<PatchNotePanel>();
		}

		private void MainMenuConfirmNoCallback()
		{
		}
	}
}
