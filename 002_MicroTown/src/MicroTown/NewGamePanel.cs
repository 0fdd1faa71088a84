/*
 * Collects new-world settings from dropdowns and starts a world with them. Each dropdown item is
 * an OptionData subclass carrying an enum value, which StartClicked reads back and maps into
 * WorldStartOptions through the conversion helpers. The tutorial choice depends on the technology
 * choice. With all techs unlocked, the tutorial dropdown is forced to No and disabled, and
 * _actualTutorial keeps the player's real pick so it can be restored when Starter techs are chosen
 * again. The layout and hostility rows are hidden, and layout is fixed to Empty at start.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using TMPro;

namespace MicroTown
{
	public class NewGamePanel : Panel, IInputActionReceiver
	{
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public TMP_Dropdown objectiveDropdown;
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public TMP_Dropdown mapSizeDropdown;
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public TMP_Dropdown layoutDropdown;
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public TMP_Dropdown technologiesDropdown;
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public TMP_Dropdown hostilityDropdown;
		[ChildGameObjectsOnly]
		[ValidateNotNull]
		public TMP_Dropdown tutorialDropdown;

		/// <summary>
		/// The player's last tutorial pick made while the dropdown was editable. It is stashed when
		/// the dropdown is disabled and put back when the dropdown is re-enabled. It starts as No,
		/// the enum's default value.
		/// </summary>
		private Tutorial _actualTutorial;

		private enum Objective
		{
			Sandbox,
			Monument,
		}

		private enum MapSize
		{
			Small,
			Medium,
			Large,
		}

		private enum Layout
		{
			Empty,
			Prebuilt,
		}

		private enum Technologies
		{
			Starter,
			Unlocked,
		}

		private enum Hostility
		{
			Peaceful,
			Relaxed,
			Normal,
			Increased,
		}

		private enum Tutorial
		{
			No,
			Yes,
		}

		/// <summary>
		/// Option items carry their enum value next to the label, so the selection is read from the
		/// item instead of parsed from its text; the other OptionData classes follow the same
		/// pattern.
		/// </summary>
		private class ObjectiveOptionData : TMP_Dropdown.OptionData
		{
			public readonly Objective objective;

			public ObjectiveOptionData(Objective objective, string label) : base(label)
			{
				this.objective = objective;
			}
		}

		private class MapSizeOptionData : TMP_Dropdown.OptionData
		{
			public readonly MapSize mapSize;

			public MapSizeOptionData(MapSize mapSize, string label) : base(label)
			{
				this.mapSize = mapSize;
			}
		}

		private class TechnologiesOptionData : TMP_Dropdown.OptionData
		{
			public readonly Technologies technologies;

			public TechnologiesOptionData(Technologies technologies, string label) : base(label)
			{
				this.technologies = technologies;
			}
		}

		private class LayoutOptionData : TMP_Dropdown.OptionData
		{
			public readonly Layout layout;

			public LayoutOptionData(Layout layout, string label) : base(label)
			{
				this.layout = layout;
			}
		}

		private class HostilityOptionData : TMP_Dropdown.OptionData
		{
			public readonly Hostility hostility;

			public HostilityOptionData(Hostility hostility, string label) : base(label)
			{
				this.hostility = hostility;
			}
		}

		private class TutorialOptionData : TMP_Dropdown.OptionData
		{
			public readonly Tutorial tutorial;

			public TutorialOptionData(Tutorial tutorial, string label) : base(label)
			{
				this.tutorial = tutorial;
			}
		}

		/// <summary>
		/// Outside gameplay the panel blocks input on open and close and skips fading; during
		/// gameplay the default setups apply.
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
			// Dropdown items are rebuilt on every opening, and only afterwards is the tutorial
			// dropdown's enabled state synced to the technology choice.
			objectiveDropdown.SetOptions(o => o.objective == Objective.Monument,
				new ObjectiveOptionData(Objective.Sandbox, "Sandbox (No Objective)"),
				new ObjectiveOptionData(Objective.Monument, "Monument Construction"));
			mapSizeDropdown.SetOptions(o => o.mapSize == MapSize.Medium,
				new MapSizeOptionData(MapSize.Small, "Small (80)"),
				new MapSizeOptionData(MapSize.Medium, "Medium (120)"),
				new MapSizeOptionData(MapSize.Large, "Large (160)"));
			// The layout and hostility rows are hidden by hiding each dropdown's parent;
			// StartClicked reads neither dropdown.
			layoutDropdown.transform.parent.Hide();
			technologiesDropdown.SetOptions(o => o.technologies == Technologies.Starter,
				new TechnologiesOptionData(Technologies.Starter, "Starter Techs"),
				new TechnologiesOptionData(Technologies.Unlocked, "All Techs Unlocked"));
			hostilityDropdown.transform.parent.Hide();
			tutorialDropdown.SetOptions(o => o.tutorial == Tutorial.Yes,
				new TutorialOptionData(Tutorial.Yes, "Yes"),
				new TutorialOptionData(Tutorial.No, "No"));
			EnableOrDisableOptionsAsNeeded();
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
		/// Saves the profile before leaving, then returns to the pause menu if a game is paused, or
		/// to the main menu otherwise.
		/// </summary>
		private void Back()
		{
			Game.Instance.SaveProfile(SaveableGameSystem.SaveReason.OptionsChanged);
			PanelManager.Instance.ClosePanel<NewGamePanel>();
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
		public void XClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
		}

		[UsedImplicitly]
		public void YClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
		}
		
		[UsedImplicitly]
		public void ZClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
		}		
		
		[UsedImplicitly]
		public void StartClicked()
		{
			var objective = objectiveDropdown.GetCurrentOption<ObjectiveOptionData>().objective;
			var mapSize = mapSizeDropdown.GetCurrentOption<MapSizeOptionData>().mapSize;
			var layout = Layout.Empty;
			var technologies = technologiesDropdown.GetCurrentOption<TechnologiesOptionData>().technologies;
			// With all techs unlocked the tutorial is off whatever the dropdown shows; for
			// example, Unlocked with a dropdown reading Yes still gives Tutorial.No.
			var tutorial = technologies == Technologies.Starter ?
				tutorialDropdown.GetCurrentOption<TutorialOptionData>().tutorial :
				Tutorial.No;
			// _actualTutorial takes whatever the dropdown currently shows, which is the forced No
			// when techs are Unlocked.
			_actualTutorial = tutorialDropdown.GetCurrentOption<TutorialOptionData>().tutorial;
			// The main-menu side panels close along with this one before world generation starts.
			PanelManager.Instance.ClosePanel<SocialsPanel>();
			PanelManager.Instance.ClosePanel<PatchNotePanel>();
			RequestClosing();
			// Map size becomes 80, 120 or 160 through MapSizeToValue, and the prebuilt flag is
			// false because layout is fixed to Empty.
			var options = new WorldStartOptions(
				MapSizeToValue(mapSize),
				technologies == Technologies.Unlocked,
				layout == Layout.Prebuilt,
				ObjectiveToDesignation(objective),
				TutorialToAmount(tutorial));
			LoadingPanel.Show(Game.Instance.StartPlayingInstantly(options), "Generating...", "Please wait while we crunch the numbers", TipDefinition.Purpose.Gameplay);
		}

		private ObjectiveDefinition.Designation ObjectiveToDesignation(Objective objective)
		{
			switch (objective)
			{
				case Objective.Sandbox: return ObjectiveDefinition.Designation.Sandbox;
				case Objective.Monument: return ObjectiveDefinition.Designation.Monument;
				default: throw new ArgumentOutOfRangeException(nameof(objective), objective, null);
			}
		}

		private TutorialAmount TutorialToAmount(Tutorial tutorial)
		{
			switch (tutorial)
			{
				case Tutorial.No: return TutorialAmount.Disabled;
				case Tutorial.Yes: return TutorialAmount.Full;
				default: throw new ArgumentOutOfRangeException(nameof(tutorial), tutorial, null);
			}
		}

		/// <summary>
		/// The returned numbers match the ones shown in the map size labels; any value outside the
		/// three sizes throws.
		/// </summary>
		private int MapSizeToValue(MapSize mapSize)
		{
			switch (mapSize)
			{
				case MapSize.Small: return 80;
				case MapSize.Medium: return 120;
				case MapSize.Large: return 160;
				default: throw new ArgumentOutOfRangeException(nameof(mapSize), mapSize, null);
			}
		}

		[UsedImplicitly]
		public void BackClicked()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			Back();
		}

		[UsedImplicitly]
		public void DropdownOptionChanged()
		{
			SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
			// Only a pick the player could actually make is recorded. While disabled, the dropdown
			// shows the forced No, which must not overwrite the remembered choice.
			if (tutorialDropdown.interactable)
			{
				_actualTutorial = tutorialDropdown.GetCurrentOption<TutorialOptionData>().tutorial;
			}
			EnableOrDisableOptionsAsNeeded();
		}

		/// <summary>
		/// Keeps the tutorial dropdown in step with the technology choice. Trace: with tutorial
		/// Yes, choosing Unlocked saves Yes into _actualTutorial, shows No and disables the
		/// dropdown. Choosing Starter again finds the dropdown disabled, selects Yes back and
		/// re-enables it. The interactable flag tells which transition is happening, so it is
		/// checked before it is changed.
		/// </summary>
		private void EnableOrDisableOptionsAsNeeded()
		{
			if (technologiesDropdown.GetCurrentOption<TechnologiesOptionData>().technologies == Technologies.Starter)
			{
				if (!tutorialDropdown.interactable)
				{
					tutorialDropdown.SetCurrentOption<TutorialOptionData>(od => od.tutorial == _actualTutorial, true);
				}
				tutorialDropdown.interactable = true;
			}
			else
			{
				if (tutorialDropdown.interactable)
				{
					_actualTutorial = tutorialDropdown.GetCurrentOption<TutorialOptionData>().tutorial;
				}
				tutorialDropdown.SetCurrentOption<TutorialOptionData>(od => od.tutorial == Tutorial.No);
				tutorialDropdown.interactable = false;
			}
		}
	}
}
