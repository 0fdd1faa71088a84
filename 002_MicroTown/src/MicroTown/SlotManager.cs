/*
 * Tracks eleven save slots, the first eight manual and the last three autosaves, each with a
 * state, a UTC tick timestamp and the save version it was written with. The slot table is stored
 * in the profile under "SL" by GetSaveData and DistributeLoadedData, or built empty by
 * CreateNewData; one of these must run before slots is touched. CheckSaves then reconciles the
 * recorded states with the save files on disk and rechecks versions against WorldManager's range.
 * GetNextAutosaveSlotIndex chooses where an autosave goes, and WorldManager.SaveWorld marks a slot
 * as just saved after writing it.
 */
namespace MicroTown {
	public class SlotManager : SaveableGameSystem {
		#region Types

		/// <summary>
		/// As CheckSaves uses them, Missing means a save was recorded but its file is gone, and
		/// NoInfo means a file exists but nothing is recorded about it.
		/// </summary>
		public enum SlotState {
			Empty,
			Save,
			VersionTooHigh,
			VersionTooLow,
			Missing,
			NoInfo
		}

		public enum SlotDesignation {
			Manual,
			Autosave
		}

		public class Slot {
			public SlotDesignation Designation { get; private set; }
			public SlotState State { get; private set; }
			public long Timestamp { get; private set; }
			public int Version { get; private set; }

			public Slot(SlotDesignation designation, SlotState state, long timestamp, int version) {
				Designation = designation;
				State = state;
				Timestamp = timestamp;
				Version = version;
			}

			/// <summary>
			/// Timestamp and version are cleared because nothing is known about the file found on
			/// disk.
			/// </summary>
			public void SetNoInfo() {
				State = SlotState.NoInfo;
				Timestamp = 0;
				Version = 0;
			}

			/// <summary>
			/// Only the state changes, so the recorded timestamp and version survive.
			/// </summary>
			public void SetMissing() {
				State = SlotState.Missing;
			}

			public void SetEmpty() {
				State = SlotState.Empty;
				Timestamp = 0;
				Version = 0;
			}

			/// <summary>
			/// The timestamp is in DateTime ticks, which GetNextAutosaveSlotIndex compares to find
			/// the oldest autosave.
			/// </summary>
			public void SetJustSaved(int version) {
				State = SlotState.Save;
				Timestamp = System.DateTime.UtcNow.Ticks;
				Version = version;
			}

			/// <summary>
			/// The timestamp is left as it was, so CheckSaves can return a slot to Save without
			/// changing its age.
			/// </summary>
			public void SetSavedAsBefore(int version) {
				State = SlotState.Save;
				Version = version;
			}

			public void SetVersionTooLow() {
				State = SlotState.VersionTooLow;
			}

			public void SetVersionTooHigh() {
				State = SlotState.VersionTooHigh;
			}
		}

		#endregion

		#region Constants

		/// <summary>
		/// Must equal manualSlotCount + autosaveSlotCount, because SlotIndexToSlotDesignation
		/// treats every index from 8 upward as an autosave.
		/// </summary>
		public const int slotCount = 11;
		public const int manualSlotCount = 8;
		public const int autosaveSlotCount = 3;

		#endregion

		public static SlotManager Instance { get; private set; }

		/// <summary>
		/// Null until DistributeLoadedData or CreateNewData runs; the index is the same one used in
		/// the Save_{index}.sav file name.
		/// </summary>
		public Slot[] slots;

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

		public override string GetSaveIdentifier() => "SL";

		public override SystemSaver.SaveBlob GetSaveData(SaveReason reason) {
			// Blob version 5 matches the checks in DistributeLoadedData: below 3 there are no
			// versions, below 4 only eight slots, below 5 no timestamps.
			var saver = new SystemSaver.SaveBlob(5);

			for (var i = 0; i < slotCount; i++) {
				// Keys combine a letter and the index, so slot 9 is stored as "S9", "T9" and "V9".
				saver.SetEnum("S" + i,   slots[i].State);
				saver.SetLong("T" + i,   slots[i].Timestamp);
				saver.SetInt("V" + i,    slots[i].Version);
			}

			return saver;
		}

		public override void DistributeLoadedData(SystemSaver.SaveBlob blob, LoadReason reason) {
			slots = new Slot[slotCount];

			// Blobs older than version 4 hold only the eight manual slots; the second loop fills
			// the autosave slots as Empty.
			var actualSlotCount = blob.Version < 4
				? manualSlotCount
				: slotCount;

			for (var i = 0; i < actualSlotCount; i++) {
				var state = blob.GetEnum<SlotState>("S" + i);
				// Old blobs give timestamp 0, making those slots the oldest for autosave
				// selection; pre-3 blobs assume version 1, which falls below minSaveVersion (40).
				var timestamp = blob.Version < 5 ? 0 : blob.GetLong("T" + i);
				var version = blob.Version < 3 ? 1 : blob.GetInt("V" + i);

				// Only Save states are reclassified. With the range 40 to 46, a save at version 38
				// becomes VersionTooLow and one at 47 becomes VersionTooHigh.
				if (state == SlotState.Save && version < WorldManager.minSaveVersion) {
					slots[i] = new Slot(SlotIndexToSlotDesignation(i), SlotState.VersionTooLow, timestamp, version);
				}
				else if (state == SlotState.Save && version > WorldManager.saveVersion) {
					slots[i] = new Slot(SlotIndexToSlotDesignation(i), SlotState.VersionTooHigh, timestamp, version);
				}
				else {
					slots[i] = new Slot(SlotIndexToSlotDesignation(i), state, timestamp, version);
				}
			}

			for (var i = actualSlotCount; i < slotCount; i++) {
				slots[i] = new Slot(SlotIndexToSlotDesignation(i), SlotState.Empty, 0, 0);
			}
		}

		public override void CreateNewData(CreateReason createReason) {
			slots = new Slot[slotCount];

			for (var i = 0; i < slotCount; i++) {
				slots[i] = new Slot(SlotIndexToSlotDesignation(i), SlotState.Empty, 0, 0);
			}
		}

		#endregion

		/// <summary>
		/// For example, index 7 gives Manual and 8 gives Autosave; there is no range check, so a
		/// negative index gives Manual.
		/// </summary>
		public SlotDesignation SlotIndexToSlotDesignation(int slotIndex) {
			if (slotIndex >= manualSlotCount) {
				return SlotDesignation.Autosave;
			}

			return SlotDesignation.Manual;
		}

		/// <summary>
		/// The first switch matches the state to whether the file exists. The second rechecks the
		/// version of any slot that holds a save, so a stored VersionTooLow can return to Save when
		/// the supported range has changed. A deleted Save file becomes Missing, which the second
		/// switch leaves alone.
		/// </summary>
		public void CheckSaves() {
			for (var i = 0; i < slotCount; i++) {
				var exists = System.IO.File.Exists(WorldManager.GetSaveFileName(i));

				switch (slots[i].State) {
					case SlotState.Empty:
					case SlotState.Missing:
						if (exists) {
							slots[i].SetNoInfo();
						}
						break;
					case SlotState.Save:
					case SlotState.VersionTooHigh:
					case SlotState.VersionTooLow:
						if (!exists) {
							slots[i].SetMissing();
						}
						break;
					case SlotState.NoInfo:
						if (!exists) {
							slots[i].SetEmpty();
						}
						break;
					default:
						throw new System.ArgumentOutOfRangeException();
				}

				switch (slots[i].State) {
					case SlotState.Save:
					case SlotState.VersionTooHigh:
					case SlotState.VersionTooLow:
						if (slots[i].Version < WorldManager.minSaveVersion) {
							slots[i].SetVersionTooLow();
						}
						else if (slots[i].Version > WorldManager.saveVersion) {
							slots[i].SetVersionTooHigh();
						}
						else {
							// Passing the slot's own version only resets the state to Save and
							// keeps the timestamp.
							slots[i].SetSavedAsBefore(slots[i].Version);
						}

						break;
				}
			}
		}

		/// <summary>
		/// Returns the first Empty autosave slot; otherwise the one with the smallest timestamp,
		/// with ties going to the lower index. For timestamps 500, 200 and 300 in slots 8 to 10 it
		/// returns 9. NoInfo slots have timestamp 0, so they are picked before any dated save. It
		/// returns -1 only when no slot is an autosave.
		/// </summary>
		public int GetNextAutosaveSlotIndex() {
			var oldestTimestamp = (long)0;
			var autosaveIndex = -1;

			for (var i = 0; i < slotCount; i++) {
				if (slots[i].Designation == SlotDesignation.Autosave) {
					if (slots[i].State == SlotState.Empty) {
						return i;
					}

					if (autosaveIndex == -1 || slots[i].Timestamp < oldestTimestamp) {
						autosaveIndex = i;
						oldestTimestamp = slots[i].Timestamp;
					}
				}
			}

			return autosaveIndex;
		}
	}
}
