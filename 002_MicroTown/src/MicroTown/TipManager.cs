/*
 * Picks a random tip for a loading screen by passing the requested purpose to the tip definitions
 * held by DefinitionManager; it keeps no state and ignores the lifecycle callbacks.
 */
namespace MicroTown {
	public class TipManager : GameSystem {
		public static TipManager Instance { get; private set; }

		public override void Initialize() {
			Instance = this;
		}

		public override void GameStarted() {}
		public override void WorldStarted(World world) {}

		public override void AlwaysUpdate(float deltaTime) {}
		public override void SystemUpdate(float deltaTime) {}
		public override void GameplayUpdate(float deltaTime) {}
		public override void GameplayPaused() {}
		public override void GameplayPausedUpdate(float deltaTime) {}
		public override void GameplayResumed() {}
		public override void WorldDismantling() {}

		public TipDefinition GetTipForLoading(TipDefinition.Purpose purpose) {
			// Relies on DefinitionManager.Instance being set before this is called.
			return DefinitionManager.Instance.tipDefinitions.GetRandomDefinition(purpose);
		}
	}
}
