/*
 * Registers a saveable system under "ST" that stores no data: GetSaveData returns an empty blob of
 * version 1, and loading and creating do nothing. Like the other systems, it is reached through
 * the static Instance set in Initialize.
 */
namespace MicroTown {
	public class Statistics : SaveableGameSystem {
		public static Statistics Instance { get; private set; }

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

		#region Save & Load

		public override string GetSaveIdentifier() => "ST";

		public override SystemSaver.SaveBlob GetSaveData(SaveReason reason) {
			// The empty version-1 blob still gives the system its own entry in the saved data.
			return new SystemSaver.SaveBlob(1);
		}

		public override void DistributeLoadedData(SystemSaver.SaveBlob blob, LoadReason reason) {}

		public override void CreateNewData(CreateReason createReason) {}

		#endregion
	}
}
