/*
 * Keeps the player's settings in three private structs and exposes each one through a property
 * whose setter stores the value and, for most settings, passes it straight on to the system that
 * uses it, such as MusicManager, CameraManager, SoundManager or UIManager. Loading, resetting and
 * new data all go through these setters, so those managers' Instance must already exist when they
 * run. Settings are saved as a blob of short string keys, and older blobs that lack later keys get
 * defaults while loading. GameplayUpdate also counts gameplay time and starts an autosave once the
 * chosen interval has passed.
 */
using System;
using JetBrains.Annotations;
using QuickPanel;
using UnityEngine;

namespace MicroTown {
	public partial class Options : SaveableGameSystem {
		/// <summary>
		/// Set in Initialize and null until then.
		/// </summary>
		public static Options Instance { get; private set; }

		public enum CursorStyle {
			Custom = 0,
			Small = 1,
			System = 10
		}

		public enum FrameRate {
			Unlimited = 0,
			CappedTo30 = 10,
			CappedTo60 = 11,
			CappedTo300 = 12,
			CappedTo120 = 13
		}

		public enum VSync {
			Disabled = 0,
			Enabled = 10
		}

		public enum GoalHudDisplay {
			Full = 0,
			Brief = 1,
			Hidden = 2
		}

		/// <summary>
		/// AutosaveIntervalToValue turns these into seconds; Never has no value there, so callers
		/// must test for it first.
		/// </summary>
		public enum AutosaveInterval {
			Never = 0,
			Minutes10 = 1,
			Minutes20 = 2,
			Minutes30 = 3,
			Minutes60 = 4
		}

		// graphics
		private GraphicsOptions _graphicsOptions;

		// audio
		private AudioOptions _audioOptions;

		// controls
		private ControlsOptions _controlsOptions;

		// gameplay
		private GameplayOptions _gameplayOptions;

		// saving
		private float _lastSaveInterval;

		#region SaveableGameSystem

		/// <summary>
		/// Nothing else is prepared here, so the option properties work only once the managers
		/// their setters call are initialized.
		/// </summary>
		public override void Initialize() {
			Instance = this;
		}

		public override void GameStarted() {
		}

		/// <summary>
		/// Restarting the count here means each new or loaded world waits a full interval before
		/// its first autosave.
		/// </summary>
		public override void WorldStarted(World world) {
			_lastSaveInterval = 0f;
		}

		public override void AlwaysUpdate(float deltaTime) {
		}

		public override void SystemUpdate(float deltaTime) {
		}

		/// <summary>
		/// Only this method advances the count; the paused update does not, so time spent paused is
		/// not measured.
		/// </summary>
		public override void GameplayUpdate(float deltaTime) {
			_lastSaveInterval += deltaTime;
			// Never is tested first because AutosaveIntervalToValue throws for it. With Minutes20
			// the limit is 60 × 20 = 1200 seconds of summed deltaTime.
			if (GameplayAutosaveInterval != AutosaveInterval.Never && _lastSaveInterval >= AutosaveIntervalToValue(GameplayAutosaveInterval)) {
				// Zeroed before the save starts, so the next interval is measured from this frame;
				// the slot comes from GetNextAutosaveSlotIndex and the save runs behind a loading
				// panel.
				_lastSaveInterval = 0f;
				LoadingPanel.Show(Game.Instance.SaveWorld(SlotManager.Instance.GetNextAutosaveSlotIndex(), true), "Auto-saving...",
					"Please wait while we crunch the numbers", TipDefinition.Purpose.Gameplay);
			}
		}

		public override void GameplayPaused() {
		}

		public override void GameplayPausedUpdate(float deltaTime) {
		}

		public override void GameplayResumed() {
		}

		public override void WorldDismantling() {
		}

		[NotNull]
		public override string GetSaveIdentifier() {
			return "OP";
		}

		[NotNull]
		public override SystemSaver.SaveBlob GetSaveData(SaveReason reason) {
			// Every key written here is read back in DistributeLoadedData, where keys that older
			// saves lack, such as GF, GV, GS and PA, are read only behind a blob.Version check.
			var blob = new SystemSaver.SaveBlob(13);
			blob.SetEnum("GM", _graphicsOptions.screenMode);
			blob.SetInt("GW", _graphicsOptions.screenSize.width);
			blob.SetInt("GH", _graphicsOptions.screenSize.height);
			blob.SetEnum("GF", _graphicsOptions.frameRate);
			blob.SetEnum("GV", _graphicsOptions.vSync);
			blob.SetEnum("GS", _graphicsOptions.uiScaling);
			blob.SetEnum("GX", _graphicsOptions.uiScale);
			blob.SetBool("AM", _audioOptions.music);
			blob.SetInt("AMV", _audioOptions.musicVolume);
			blob.SetBool("AS", _audioOptions.effects);
			blob.SetInt("ASV", _audioOptions.effectVolume);
			blob.SetEnum("PS", _gameplayOptions.shakeMode);
			blob.SetEnum("PD", _gameplayOptions.dragMode);
			blob.SetEnum("PP", _gameplayOptions.panSpeed);
			blob.SetEnum("PG", _gameplayOptions.goalHudDisplay);
			blob.SetEnum("PC", _gameplayOptions.cursorStyle);
			blob.SetBool("PB", _gameplayOptions.runInBackground);
			blob.SetEnum("PA", _gameplayOptions.autosaveInterval);
			return blob;
		}

		public override void DistributeLoadedData([NotNull] SystemSaver.SaveBlob blob, LoadReason reason) {
			// Each value is assigned through its property setter, so loading also applies it to
			// the owning manager, not just stores it.
			GraphicsScreenMode = blob.GetEnum<FullScreenMode>("GM");
			GraphicsScreenSize = new CameraManager.ScreenSize(blob.GetInt("GW"), blob.GetInt("GH"));
			// Blobs older than version 6 have no GF key and start from Unlimited; the next check
			// then turns Unlimited in any blob older than 10 into CappedTo120. A version 5 blob
			// goes Unlimited, then CappedTo120, while a version 10 blob keeps a saved Unlimited.
			GraphicsFrameRate = blob.Version < 6 ? FrameRate.Unlimited : blob.GetEnum<FrameRate>("GF");
			if (blob.Version < 10 && GraphicsFrameRate == FrameRate.Unlimited) {
				GraphicsFrameRate = FrameRate.CappedTo120;
			}
			GraphicsVSync = blob.Version < 11 ? VSync.Disabled : blob.GetEnum<VSync>("GV");
			GraphicsUIScaling = blob.Version < 12 ? UIScaling.Auto : blob.GetEnum<UIScaling>("GS");
			GraphicsUIScale = blob.Version < 12 ? UIScale.Unscaled10x : blob.GetEnum<UIScale>("GX");
			AudioMusicEnabled = blob.GetBool("AM");
			AudioMusicVolume = blob.GetInt("AMV");
			AudioEffectsEnabled = blob.GetBool("AS");
			AudioEffectVolume = blob.GetInt("ASV");
			GameplayShakeMode = blob.GetEnum<ScreenshakeManager.ShakeMode>("PS");
			// Blobs older than 8 get Primary here, while ResetValues gives new data Secondary.
			GameplayDragMode = blob.Version < 8 ? InputManager.DragMode.Primary : blob.GetEnum<InputManager.DragMode>("PD");
			GameplayPanSpeed = blob.Version < 3 ? CameraManager.PanSpeed.Normal : blob.GetEnum<CameraManager.PanSpeed>("PP");
			GameplayGoalHudDisplay = blob.Version < 4 ? GoalHudDisplay.Full : blob.GetEnum<GoalHudDisplay>("PG");
			GameplayCursorStyle = blob.Version < 5 ? CursorStyle.Custom : blob.GetEnum<CursorStyle>("PC");
			// The && keeps GetBool from being called on blobs older than version 7, which simply
			// get false.
			GameplayRunInBackground = blob.Version >= 7 && blob.GetBool("PB");
			GameplayAutosaveInterval = blob.Version < 9 ? AutosaveInterval.Minutes20 : blob.GetEnum<AutosaveInterval>("PA");
			
			// Check command line arguments
			foreach (var arg in Environment.GetCommandLineArgs()) {
				if (arg == "-hardwareCursor") {
					GameplayCursorStyle = CursorStyle.System;
				}
			}
		}

		public override void CreateNewData(CreateReason createReason) {
			ResetValues();
		}

		/// <summary>
		/// Screen mode and size are copied from the current Screen state; every other setting gets
		/// a fixed default, applied to the managers through the setters.
		/// </summary>
		public void ResetValues() {
			GraphicsScreenMode = Screen.fullScreenMode;
			GraphicsScreenSize = new CameraManager.ScreenSize(Screen.width, Screen.height);
			GraphicsFrameRate = FrameRate.CappedTo120;
			GraphicsVSync = VSync.Disabled;
			GraphicsUIScaling = UIScaling.Auto;
			GraphicsUIScale = UIScale.Unscaled10x;
			AudioMusicEnabled = true;
			AudioMusicVolume = 40;
			AudioEffectsEnabled = true;
			AudioEffectVolume = 100;
			GameplayShakeMode = ScreenshakeManager.ShakeMode.Normal;
			GameplayDragMode = InputManager.DragMode.Secondary;
			GameplayPanSpeed = CameraManager.PanSpeed.Normal;
			GameplayGoalHudDisplay = GoalHudDisplay.Full;
			GameplayCursorStyle = CursorStyle.Custom;
			GameplayRunInBackground = false;
			GameplayAutosaveInterval = AutosaveInterval.Minutes20;
		}
		#endregion

		/// <summary>
		/// Restarts the autosave count, so whatever calls this around a save pushes the next
		/// autosave back by a full interval.
		/// </summary>
		public void SavingWorld() {
			_lastSaveInterval = 0f;
		}

		/// <summary>
		/// Returns seconds; Never and any value not listed throw ArgumentOutOfRangeException.
		/// </summary>
		private float AutosaveIntervalToValue(AutosaveInterval interval) {
			switch (interval) {
				case AutosaveInterval.Minutes10:
					return 60f * 10f;
				case AutosaveInterval.Minutes20:
					return 60f * 20f;
				case AutosaveInterval.Minutes30:
					return 60f * 30f;
				case AutosaveInterval.Minutes60:
					return 60f * 60f;
				case AutosaveInterval.Never:
				default:
					throw new ArgumentOutOfRangeException(nameof(interval), interval, null);
			}
		}

		#region AudioOptions

		public bool AudioMusicEnabled {
			get => _audioOptions.music;
			set {
				_audioOptions.music = value;
				// Disabled is the inverse of the option, so enabling music sets it to false.
				MusicManager.Instance.Disabled = !value;
			}
		}

		public int AudioMusicVolume {
			get => _audioOptions.musicVolume;
			set {
				_audioOptions.musicVolume = value;
				// Passed to MusicManager unchanged, unlike the effect volume, which is scaled.
				MusicManager.Instance.Volume = value;
			}
		}

		public bool AudioEffectsEnabled {
			get => _audioOptions.effects;
			set {
				_audioOptions.effects = value;
				SoundManager.Instance.Disabled = !value;
			}
		}

		public int AudioEffectVolume {
			get => _audioOptions.effectVolume;
			set {
				_audioOptions.effectVolume = value;
				// Kept as an integer but divided by 100 for SoundManager, so the default 100
				// becomes 1.0 and 40 would become 0.4.
				SoundManager.Instance.Volume = value / 100f;
			}
		}

		private struct AudioOptions {
			public bool effects;
			public int effectVolume;
			public bool music;
			public int musicVolume;
		}
		#endregion

		#region GraphicsOptions

		public FullScreenMode GraphicsScreenMode {
			get => _graphicsOptions.screenMode;
			set {
				_graphicsOptions.screenMode = value;
				CameraManager.Instance.ChangeScreenMode(value);
			}
		}
		
		public CameraManager.ScreenSize GraphicsScreenSize {
			get => _graphicsOptions.screenSize;
			set {
				_graphicsOptions.screenSize = value;
				CameraManager.Instance.ChangeResolution(value);
			}
		}
		
		public FrameRate GraphicsFrameRate {
			get => _graphicsOptions.frameRate;
			set {
				_graphicsOptions.frameRate = value;
				CameraManager.Instance.ChangeFrameRate(value);
			}
		}
		
		public VSync GraphicsVSync {
			get => _graphicsOptions.vSync;
			set {
				_graphicsOptions.vSync = value;
				CameraManager.Instance.ChangeVSync(value);
			}
		}
		
		public UIScaling GraphicsUIScaling {
			get => _graphicsOptions.uiScaling;
			set {
				_graphicsOptions.uiScaling = value;
				UIManager.Instance.ChangeUIScaling(value);
			}
		}
		
		public UIScale GraphicsUIScale {
			get => _graphicsOptions.uiScale;
			set {
				_graphicsOptions.uiScale = value;
				UIManager.Instance.ChangeUIScale(value);
			}
		}

		private struct GraphicsOptions {
			public FullScreenMode screenMode;
			public CameraManager.ScreenSize screenSize;
			public FrameRate frameRate;
			public VSync vSync;
			public UIScaling uiScaling;
			public UIScale uiScale;
		}

		#endregion

		#region ControlsOptions

		private struct ControlsOptions {
		}

		#endregion

		#region GameplayOptions

		public ScreenshakeManager.ShakeMode GameplayShakeMode {
			get => _gameplayOptions.shakeMode;
			// Only stored; ScreenshakeManager reads it each time a shake starts, so a change
			// affects the next shake, not one already fading.
			set => _gameplayOptions.shakeMode = value;
		}

		public CameraManager.PanSpeed GameplayPanSpeed {
			get => _gameplayOptions.panSpeed;
			set {
				_gameplayOptions.panSpeed = value;
				CameraManager.Instance.ChangePanSpeed(value);
			}
		}

		public InputManager.DragMode GameplayDragMode {
			get => _gameplayOptions.dragMode;
			set {
				_gameplayOptions.dragMode = value;
				InputManager.Instance.ChangeDragMode(value);
			}
		}

		public GoalHudDisplay GameplayGoalHudDisplay {
			get => _gameplayOptions.goalHudDisplay;
			set {
				_gameplayOptions.goalHudDisplay = value;
				// Outside gameplay the value is only stored and no panel is looked up.
				if (Game.Instance.InGameplay) {
					PanelManager.Instance.GetOpenPanel<GameplayPanel>().GameplayOptionsChanged();
				}
			}
		}

		public CursorStyle GameplayCursorStyle {
			get => _gameplayOptions.cursorStyle;
			set {
				_gameplayOptions.cursorStyle = value;
				CursorManager.Instance.UpdateCursorSprite();
			}
		}

		public AutosaveInterval GameplayAutosaveInterval {
			get => _gameplayOptions.autosaveInterval;
			// Only stored; GameplayUpdate compares the time already counted against the new limit,
			// so switching from Minutes60 to Minutes10 after 15 minutes saves on the next gameplay
			// frame.
			set => _gameplayOptions.autosaveInterval = value;
		}

		public bool GameplayRunInBackground {
			get => _gameplayOptions.runInBackground;
			set {
				_gameplayOptions.runInBackground = value;
				// Unity's Application.runInBackground decides whether the application keeps
				// updating while it is not focused.
				Application.runInBackground = _gameplayOptions.runInBackground;
			}
		}

		private struct GameplayOptions {
			public ScreenshakeManager.ShakeMode shakeMode;
			public InputManager.DragMode dragMode;
			public CameraManager.PanSpeed panSpeed;
			public GoalHudDisplay goalHudDisplay;
			public CursorStyle cursorStyle;
			public AutosaveInterval autosaveInterval;
			public bool runInBackground;
		}

		#endregion
	}
}
