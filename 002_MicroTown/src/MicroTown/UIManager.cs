/*
 * Owns the UI canvas and the panel manager and decides which panels are open in each phase of the
 * game. On game start it opens the menu panels: the early-access panel on this instance's first
 * start, the socials and patch-note panels on later ones. It also subscribes to game state changes
 * so the menu background follows the menu state. Each world start opens a gameplay panel, which
 * dismantling closes. Each frame it reapplies the UI scale when the screen height changes,
 * choosing the factor from the player's option or from the height, and updates the panels.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using QuickPanel;

namespace MicroTown {
	public class UIManager : GameSystem {
		public static UIManager Instance { get; private set; }

		[ValidateNotNull]
		public PanelManager panelManager;
		[ValidateNotNull]
		public Canvas       canvas;
		[ValidateNotNull]
		public CanvasScaler	canvasScaler;
		[ValidateNotNull]
		public EventSystem  eventSystem;
		[ValidateNotNull]
		public GraphicRaycaster raycaster;

		public UIScale CurrentScale { get; private set; }

		/// <summary>
		/// Example: a height of 2160 with a reference height of 1080 and a factor of 2.5 gives 2160
		/// / 1080 / 2.5 = 0.8.
		/// </summary>
		public float ResolutionScale => Screen.height / canvasScaler.referenceResolution.y / canvasScaler.scaleFactor;

		public bool MouseOverUI => EventSystem.current.IsPointerOverGameObject();

		private GameplayPanel   _gameplayPanel;
		private bool            _earlyAccessPanelShown;
		/// <summary>
		/// Compared with Screen.height every frame so the scale is recomputed after a resize.
		/// </summary>
		private int             _lastScreenHeight;

		public override void Initialize() {
			Instance = this;

			panelManager.Initialize();

			_lastScreenHeight = Screen.height;
		}

		public override void GameStarted() {
			panelManager.OpenPanel<MenuBackgroundPanel>();
			panelManager.OpenPanel<MainMenuPanel>().ManagedUpdate(5f);

			// Only the first GameStarted of this instance shows the early-access panel.
			if (!_earlyAccessPanelShown) {
				_earlyAccessPanelShown = true;

				panelManager.OpenPanel<EarlyAccessPanel>();
			}
			else {
				panelManager.OpenPanel<SocialsPanel>();
				panelManager.OpenPanel<PatchNotePanel>();
			}

			panelManager.OpenPanel<TooltipPanel>();

			Game.Instance.GameStateSwitched += OnGameStateSwitched;
		}

		public override void WorldStarted(World world) {
			_gameplayPanel = panelManager.OpenPanel<GameplayPanel>();
			_gameplayPanel.GameplayInitialize(world);
		}

		public override void AlwaysUpdate(float deltaTime) {
			if (_lastScreenHeight != Screen.height) {
				_lastScreenHeight = Screen.height;
				ChangeUIScale(Options.Instance.GraphicsUIScale);
			}

			panelManager.ManagedUpdate(deltaTime);
		}

		public override void SystemUpdate(float deltaTime) {}

		public override void GameplayUpdate(float deltaTime) {
			UpdateMouseStuff(deltaTime);
		}

		public override void GameplayPaused() {}
		public override void GameplayPausedUpdate(float deltaTime) {}
		public override void GameplayResumed() {}

		public override void WorldDismantling() {
			// Assumes WorldStarted has opened the panel; the field is cleared so a later world
			// gets a new one.
			_gameplayPanel.RequestClosing();
			_gameplayPanel = null;
		}

		[Pure]
		public string TimeToString(double totalSeconds) {
			// The fraction is dropped, and days are not shown: 90061.7 seconds is 1 day 01:01:01
			// and prints "01:01:01".
			var time = new TimeSpan(0, 0, 0, (int)Math.Floor(totalSeconds));
			return $"{time.Hours:00}:{time.Minutes:00}:{time.Seconds:00}";
		}

		public void ChangeUIScaling(UIScaling newScaling) {
			// The newScaling argument is not read; the scale is worked out again from Options.
			ChangeUIScale(Options.Instance.GraphicsUIScale);
		}

		public void ChangeUIScale(UIScale newScale) {
			// The scale is derived by GetActualScale from Options, not from the newScale argument.
			CurrentScale = GetActualScale();

			switch (CurrentScale) {
				case UIScale.Unscaled10x:
					canvasScaler.scaleFactor = 1;
					break;
				case UIScale.Scaled15x:
					canvasScaler.scaleFactor = 1.5f;
					break;
				case UIScale.Scaled20x:
					canvasScaler.scaleFactor = 2;
					break;
				case UIScale.Scaled25x:
					canvasScaler.scaleFactor = 2.5f;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// Fonts are refreshed after the scale factor changes.
			FontManager.Instance.RefreshFonts();
		}

		private UIScale GetActualScale() {
			switch (Options.Instance.GraphicsUIScaling) {
				case UIScaling.Auto:
					return GetBestScale();
				case UIScaling.Manual:
					return Options.Instance.GraphicsUIScale;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Screen height thresholds: from 2160 it gives 2.5x, from 1600 it gives 2x, and from 1200
		/// it gives 1.5x.
		/// </summary>
		private UIScale GetBestScale() {
			if (Screen.height >= 2160) {
				return UIScale.Scaled25x;
			}

			if (Screen.height >= 1600) {
				return UIScale.Scaled20x;
			}

			// Example: a 1440-pixel screen fails the first two checks and gets 1.5x, while 1080
			// stays at 1x.
			if (Screen.height >= 1200) {
				return UIScale.Scaled15x;
			}

			return UIScale.Unscaled10x;
		}

		private void UpdateMouseStuff(float deltaTime) {
		}

		/// <summary>
		/// Any state other than Menu closes the background; entering Menu opens it unless it is
		/// already open or opening, so it is never opened twice.
		/// </summary>
		private void OnGameStateSwitched(Game.State lastState, Game.State newState) {
			switch (newState) {
				case Game.State.Menu:
					if (!panelManager.IsPanelOpenOrOpening<MenuBackgroundPanel>()) {
						panelManager.OpenPanel<MenuBackgroundPanel>();
					}
					break;
				default:
					panelManager.ClosePanel<MenuBackgroundPanel>();
					break;
			}
		}
	}
}
