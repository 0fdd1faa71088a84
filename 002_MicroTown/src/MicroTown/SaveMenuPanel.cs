/*
 * Lists manual save slots, without autosaves, and saves the current game into the slot the player
 * picks. An empty slot is written at once. Any other known state asks to overwrite first when the
 * game is paused, keeping the index in _selectedSlotIndex for the Yes callback. After saving, the
 * panel closes and the game resumes.
 */
using System;
using JetBrains.Annotations;
using QuickPanel;
using QuickSaver;

namespace MicroTown
{
	public class SaveMenuPanel : SlotMenuPanel, IInputActionReceiver
	{
		private int _selectedSlotIndex;

		public override bool AllowClickingEmptyOrMissingOrOutdated => true;
		public override bool ShowAutosaveSlots => false;

		public override void Initialized()
		{
			base.Initialized();
		}

		public override void ManagedUpdate(float deltaTime)
		{
		}

		protected override void Opening()
		{
			SlotManager.Instance.CheckSaves();
			base.Opening();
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

		/// <summary>
		/// Back always returns to the pause menu.
		/// </summary>
		private void Back()
		{
			PanelManager.Instance.ClosePanel<SaveMenuPanel>();
			PanelManager.Instance.OpenPanel<PauseMenuPanel>();
		}

		[UsedImplicitly]
		public void BackClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			Back();
		}

		public override void SlotClicked(SlotButton button)
		{
			switch (SlotManager.Instance.slots[button.SlotIndex].State)
			{
				case SlotManager.SlotState.Empty:
					DoSave(button.SlotIndex);
					break;
				case SlotManager.SlotState.Save:
				case SlotManager.SlotState.NoInfo:
				case SlotManager.SlotState.Missing:
				case SlotManager.SlotState.VersionTooHigh:
				case SlotManager.SlotState.VersionTooLow:
					if (Game.Instance.Paused)
					{
						_selectedSlotIndex = button.SlotIndex;
						ConfirmPanel.Show(new ConfirmPanel.ConfirmSetup("Overwrite?", "Do you want to overwrite this save slot?",
							OnYesClicked));
					}
					else
					{
						DoSave(button.SlotIndex);
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			// Slot buttons are redrawn after every click, including while the overwrite dialog is
			// still open.
			DisplaySlotButtons();
		}

		private void OnYesClicked()
		{
			DoSave(_selectedSlotIndex);
		}

		/// <summary>
		/// Hands SaveWorld's operation to the loading screen, then closes this panel and resumes
		/// the game.
		/// </summary>
		private void DoSave(int slotIndex)
		{
			LoadingPanel.Show(Game.Instance.SaveWorld(slotIndex, true), "Saving...", "Please wait while we crunch the numbers", TipDefinition.Purpose.Gameplay);
			RequestClosing();
			Game.Instance.Resume();
		}
	}
}
