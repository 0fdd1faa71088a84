/*
 * Adds a save contract to GameSystem: each system names its blob, writes its state into one, reads
 * it back, or creates defaults when the save is new or its data is missing on load.
 */
using JetBrains.Annotations;

namespace MicroTown {
	public abstract class SaveableGameSystem : GameSystem {
		public enum LoadReason {
			Normal
		}

		public enum SaveReason {
			Unscheduled,
			OptionsChanged,
			NewSave
		}

		public enum CreateReason {
			NewSave,
			MissingDataWhenLoading
		}

		[NotNull]
		public abstract string GetSaveIdentifier();

		[NotNull]
		public abstract SystemSaver.SaveBlob GetSaveData(SaveReason reason);

		public abstract void DistributeLoadedData([NotNull] SystemSaver.SaveBlob blob, LoadReason reason);

		public abstract void CreateNewData(CreateReason createReason);
	}
}
