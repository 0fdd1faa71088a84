/*
 * Registers itself as PrefabManager.Instance in Initialize and does nothing in any other lifecycle
 * hook; that reference is its only state.
 */
namespace MicroTown {
	public class PrefabManager : GameSystem {
		public static PrefabManager Instance { get; private set; }

		#region GameSystem

		public override void Initialize() {
			Instance = this;
		}

		public override void GameStarted() {
		}

		public override void WorldStarted(World world) {
		}

		public override void AlwaysUpdate(float deltaTime) {
		}

		public override void SystemUpdate(float deltaTime) {
		}

		public override void GameplayUpdate(float deltaTime) {
		}

		public override void GameplayPaused() {
		}

		public override void GameplayPausedUpdate(float deltaTime) {
		}

		public override void GameplayResumed() {
		}

		public override void WorldDismantling() {
		}
		#endregion
	}
}
