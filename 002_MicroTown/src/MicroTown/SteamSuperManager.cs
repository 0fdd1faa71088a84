/*
 * Connects the game to Steam. At startup it initializes the Steam manager and, if that succeeded,
 * requests the user's stats and registers for overlay notifications. While a world runs, it
 * forwards each achievement the world unlocks to Steam and stores the stats at once. When the
 * overlay opens during play it pauses the game and opens the pause menu, and when the overlay
 * closes it undoes this only if it made that pause. Every Steam call is skipped when Steam did not
 * initialize.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Steamworks;

namespace MicroTown {
	public class SteamSuperManager : GameSystem {
		public static SteamSuperManager Instance { get; private set; }

		[ValidateNotNull]
		public SteamManager manager;

		[UsedImplicitly]
		private Callback<GameOverlayActivated_t>	_gameOverlayActivatedCallback;
		/// <summary>
		/// Set only when the overlay caused the pause, so closing the overlay never resumes a pause
		/// the player chose.
		/// </summary>
		private bool                                _pausedForLastOverlay;

		public override void Initialize() {
			Instance = this;

			manager.Initialize();
			if (SteamManager.Initialized) {
				SteamUserStats.RequestCurrentStats();
				_gameOverlayActivatedCallback = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
			}
		}

		public override void GameStarted() {}

		public override void WorldStarted(World world) {
			// Subscribed for each world; WorldDismantling unsubscribes through WorldManager's
			// current World, which must still be this world at that point.
			world.AchievementManager.AchievementUnlocked += OnAchievementUnlocked;
		}

		public override void AlwaysUpdate(float deltaTime) {}
		public override void SystemUpdate(float deltaTime) {}
		public override void GameplayUpdate(float deltaTime) {}
		public override void GameplayPaused() {}
		public override void GameplayPausedUpdate(float deltaTime) {}
		public override void GameplayResumed() {}

		public override void WorldDismantling() {
			WorldManager.Instance.World.AchievementManager.AchievementUnlocked -= OnAchievementUnlocked;
		}

		public bool IsAchievementUnlocked(AchievementDefinition definition) {
			if (!SteamManager.Initialized) {
				return false;
			}

			// True only when the query succeeds and the achievement is set.
			return SteamUserStats.GetAchievement(definition.id, out var ret) && ret;
		}

		private void OnAchievementUnlocked(AchievementDefinition definition) {
			if (!SteamManager.Initialized) {
				return;
			}

			SteamUserStats.SetAchievement(definition.id);
			// Stats are stored right after each unlock, so the achievement is sent to Steam at
			// once.
			SteamUserStats.StoreStats();
		}

		private void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
			if (pCallback.m_bActive != 0) { // Activated
				if (Game.Instance.Playing) {
					Game.Instance.Pause();
					PanelManager.Instance.OpenPanel<PauseMenuPanel>();

					_pausedForLastOverlay = true;
				}
			}
			else if (Game.Instance.Paused && _pausedForLastOverlay) {
				_pausedForLastOverlay = false;

				PanelManager.Instance.ClosePanel<PauseMenuPanel>();
				Game.Instance.Resume();
			}
		}
	}
}
