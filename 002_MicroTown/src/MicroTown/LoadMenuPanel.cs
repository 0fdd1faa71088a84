/*
 * Lists save slots, autosaves included, and loads the one the player picks. A click branches on
 * the slot's state in SlotManager. When a game is paused, or the slot lacks info, a confirm dialog
 * appears, and the slot index waits in _selectedSlotIndex until the dialog's Yes callback calls
 * DoLoad. Cancel input and the back button both return to the pause menu if a game is paused, or
 * to the main menu otherwise.
 */
using System;
using JetBrains.Annotations;
using QuickPanel;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
	public class LoadMenuPanel : SlotMenuPanel, IInputActionReceiver
	{
		private const string missingInfoNotice = "This save slot is missing info about the save file. " +
												 "This can happen if save files are manually moved or renamed or the profile data is reset.";
		/// <summary>
		/// Slot index remembered for OnYesClicked, because the confirm callback takes no arguments.
		/// </summary>
		private int _selectedSlotIndex;

		public override bool AllowClickingEmptyOrMissingOrOutdated => false;
		public override bool ShowAutosaveSlots => true;

		public override void Initialized()
		{
			base.Initialized();
		}

		public override void ManagedUpdate(float deltaTime)
		{
		}

		protected override void Opening()
		{
			// Slot states are refreshed before the base opening logic runs, so the states it works
			// from are current.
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

		public bool ProcessInput(Panel.InputAction input)
		{
			switch (input)
			{
				case Panel.InputAction.Cancel: Back(); return true;
			}
			return false;
		}

		private void Back()
		{
			PanelManager.Instance.ClosePanel<LoadMenuPanel>();
			// A paused game goes back to its pause menu; otherwise the player goes back to the
			// main menu.
			if (Game.Instance.Paused)
			{
				PanelManager.Instance.OpenPanel<PauseMenuPanel>();
			}
			else
			{
				PanelManager.Instance.OpenPanel<MainMenuPanel>();
			}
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
				case SlotManager.SlotState.Save:
					// Loading over a paused game asks first; with no paused game the save loads at
					// once.
					if (Game.Instance.Paused)
					{
						_selectedSlotIndex = button.SlotIndex;
						ConfirmPanel.Show(new ConfirmPanel.ConfirmSetup("Load?", "Abandon current game and load this save?",
							OnYesClicked));
					}
					else
					{
						DoLoad(button.SlotIndex);
					}
					break;
				// A slot without info always asks, with the notice appended to explain the risk;
				// only the lead sentence differs between the paused and unpaused cases.
				case SlotManager.SlotState.NoInfo:
					if (Game.Instance.Paused)
					{
						_selectedSlotIndex = button.SlotIndex;
						ConfirmPanel.Show(new ConfirmPanel.ConfirmSetup("Load?", "Abandon current game and load this save?" +
																				 Environment.NewLine + missingInfoNotice,
							OnYesClicked));
					}
					else
					{
						_selectedSlotIndex = button.SlotIndex;
						ConfirmPanel.Show(new ConfirmPanel.ConfirmSetup("Load?", "Try to load this save?" + Environment.NewLine +
																				 Environment.NewLine + missingInfoNotice,
							OnYesClicked));
					}
					break;
				// Clicking a missing slot does nothing.
				case SlotManager.SlotState.Missing:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void OnYesClicked()
		{
			DoLoad(_selectedSlotIndex);
		}

		/// <summary>
		/// Hands LoadWorld's operation to the loading screen, closes the socials and patch-note
		/// panels that open alongside the main menu, then closes this panel.
		/// </summary>
		private void DoLoad(int slotIndex)
		{
			LoadingPanel.Show(Game.Instance.LoadWorld(slotIndex), "Loading...", "Please wait while we crunch the numbers", TipDefinition.Purpose.Gameplay);
			PanelManager.Instance.ClosePanel<SocialsPanel>();
			PanelManager.Instance.ClosePanel<PatchNotePanel>();
			RequestClosing();
		}
	}
}
