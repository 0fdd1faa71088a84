/*
 * Tests how SlotManager reads its slots from the profile blob, writes them back, checks them
 * against save files on disk and picks the next autosave slot. SlotBlob builds blobs in the
 * layouts of older and newer blob versions. Loaded feeds each blob to a fresh SlotManager through
 * Initialize and then DistributeLoadedData. Slot states are compared through State, the alias for
 * SlotManager.SlotState.
 */
using System.Collections.Generic;
using System.IO;
using MicroTown;
using SystemSaver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = MicroTown.SlotManager.SlotState;

namespace Tests.MicroTownGame {
    [Collection("Engine")]
    public class SlotManagerTests : GameFixture {
        // A profile blob of the given version with every slot holding the same entry.
        private static SaveBlob SlotBlob(int blobVersion, State state, long timestamp, int saveVersion) {
            var blob = new SaveBlob(blobVersion);
            // Blobs before version 4 hold only the manual slots; from version 4 on they hold every
            // slot, autosaves included.
            var count = blobVersion < 4 ? SlotManager.manualSlotCount : SlotManager.slotCount;
            for (var i = 0; i < count; i++) {
                blob.SetEnum("S" + i, state);
                // Timestamps are stored from blob version 5 and save versions from version 3;
                // older blobs simply lack those keys.
                if (blobVersion >= 5) blob.SetLong("T" + i, timestamp);
                if (blobVersion >= 3) blob.SetInt("V" + i, saveVersion);
            }
            return blob;
        }

        private static SlotManager Loaded(SaveBlob blob) {
            var slots = Add<SlotManager>();
            // Initialize comes before loading, and LoadReason.Normal is the ordinary profile load.
            slots.Initialize();
            slots.DistributeLoadedData(blob, SaveableGameSystem.LoadReason.Normal);
            return slots;
        }

        [Fact]
        public void NewDataHoldsEightManualAndThreeAutosaveSlots_AllEmpty() {
            var slots = Add<SlotManager>();
            slots.CreateNewData(SaveableGameSystem.CreateReason.NewSave);

            for (var i = 0; i < SlotManager.slotCount; i++) {
                // Indexes 0 to 7 are manual and every later index is an autosave. New data leaves
                // each slot Empty, with timestamp and version 0.
                Assert.Equal(i < 8 ? SlotManager.SlotDesignation.Manual : SlotManager.SlotDesignation.Autosave, slots.slots[i].Designation);
                Assert.Equal((State.Empty, 0L, 0), (slots.slots[i].State, slots.slots[i].Timestamp, slots.slots[i].Version));
            }
        }

        [Theory]
        [InlineData(5, State.Save, 46, State.Save, 46, 77L)]
        [InlineData(5, State.Save, 39, State.VersionTooLow, 39, 77L)]
        [InlineData(5, State.Save, 47, State.VersionTooHigh, 47, 77L)]
        [InlineData(5, State.NoInfo, 10, State.NoInfo, 10, 77L)] // only saves are checked against the range
        [InlineData(4, State.Save, 40, State.Save, 40, 0L)]      // before version 5 no timestamps
        [InlineData(2, State.Save, 46, State.VersionTooLow, 1, 0L)] // before version 3 every save is version 1
        public void LoadedSlotsAreCheckedAgainstTheSupportedSaveVersions(int blobVersion, State stored, int saveVersion,
            State expected, int expectedVersion, long expectedTimestamp) {
            // Every slot gets the same entry with timestamp 77, so slot 0 stands for the manual
            // slots and the last slot for the autosaves. Across the rows, 40 and 46 are accepted
            // while 39 is too low and 47 too high. A version 2 blob stores no save version, so its
            // save reads as version 1 and is too low.
            var slots = Loaded(SlotBlob(blobVersion, stored, 77L, saveVersion));

            var manual = slots.slots[0];
            Assert.Equal((expected, expectedTimestamp, expectedVersion), (manual.State, manual.Timestamp, manual.Version));
            // Blobs before version 4 hold no autosave slots; those come back empty.
            var autosave = slots.slots[SlotManager.slotCount - 1];
            Assert.Equal(blobVersion < 4 ? State.Empty : expected, autosave.State);
        }

        [Fact]
        public void BlobRoundTripsThroughTheProfileFile() {
            var slots = Loaded(SlotBlob(5, State.Save, 123L, 45));
            // Marking slot 2 too high and emptying autosave slot 9 makes the round trip carry more
            // than one state.
            slots.slots[2].SetVersionTooHigh();
            slots.slots[9].SetEmpty();

            var box = new SaveBox();
            box.AppendBlob(slots.GetSaveIdentifier(), slots.GetSaveData(SaveableGameSystem.SaveReason.Unscheduled));
            var file = Path.Combine(DataPath, "Profile.sav");
            box.Upload(new BinaryFileSaveProvider(file), 5);
            var read = new SaveBox();
            read.Download(new BinaryFileSaveProvider(file), 5, 5);
            // Read back under SL, the identifier the manager saved the blob with.
            var back = Loaded(read.GetBlobFor("SL"));

            for (var i = 0; i < SlotManager.slotCount; i++) {
                var (a, b) = (slots.slots[i], back.slots[i]);
                Assert.Equal((a.Designation, a.State, a.Timestamp, a.Version), (b.Designation, b.State, b.Timestamp, b.Version));
            }
        }

        // The load menu lets no outdated slot be clicked, a too-new one included.
        [Fact]
        public void TooNewSlotFollowsTheMenuOnBeingClickable() {
            // Save version 47 is above the accepted range, so slot 0 loads as VersionTooHigh.
            Loaded(SlotBlob(5, State.Save, 77L, 47));
            var button = new GameObject("slot button").AddComponent<SlotButton>();
            button.ownButton = button.gameObject.AddComponent<Button>();
            button.ownButton.targetGraphic = button.gameObject.AddComponent<Image>();
            button.caption = new GameObject("caption").AddComponent<TextMeshProUGUI>();
            button.timestamp = new GameObject("timestamp").AddComponent<TextMeshProUGUI>();
            var swapper = new GameObject("swapper");
            // Inactive, so Unity holds back the swapper's Awake while its button and its single
            // Error look are set.
            swapper.SetActive(false);
            button.buttonSpriteSwapper = swapper.AddComponent<ButtonSpriteSwapper>();
            button.buttonSpriteSwapper.button = button.ownButton;
            button.buttonSpriteSwapper.setups = new List<ButtonSpriteSwapper.SpriteSetup> {
                new ButtonSpriteSwapper.SpriteSetup { setup = ButtonSpriteSwapper.Setup.Error }
            };

            // Initialize ties the button to slot 0. Display then writes the caption from that
            // slot's state and sets whether the button can be clicked.
            button.Initialize(0, Add<LoadMenuPanel>());
            button.Display();

            Assert.Equal("INVALID VERSION (too high)", button.caption.text);
            Assert.False(button.ownButton.interactable);
        }

        [Theory]
        [InlineData(new long[] { 0, 0, 0 }, 8)]        // first empty autosave slot
        [InlineData(new long[] { 500, 0, 0 }, 9)]
        [InlineData(new long[] { 500, 300, 400 }, 9)]  // all used: the oldest
        [InlineData(new long[] { 300, 300, 400 }, 8)]  // a tie keeps the lower index
        public void NextAutosaveSlotIsFirstEmptyElseOldest(long[] timestamps, int expected) {
            var blob = new SaveBlob(5);
            for (var i = 0; i < SlotManager.slotCount; i++) {
                // Manual slots 0 to 7 stay empty, and autosave slots 8 to 10 take the row's
                // timestamps, where 0 marks an empty slot. With 500, 300 and 400 all in use, slot
                // 9 holds the oldest at 300. With 300, 300 and 400, slots 8 and 9 tie and 8 is
                // chosen.
                var timestamp = i < 8 ? 0 : timestamps[i - 8];
                blob.SetEnum("S" + i, timestamp == 0 ? State.Empty : State.Save);
                blob.SetLong("T" + i, timestamp);
                // Every slot carries the current save version, so none is ruled out by version.
                blob.SetInt("V" + i, WorldManager.saveVersion);
            }
            var slots = Loaded(blob);

            Assert.Equal(expected, slots.GetNextAutosaveSlotIndex());
        }

        [Theory]
        [InlineData(State.Empty, 0, true, State.NoInfo)]
        [InlineData(State.Save, 46, false, State.Missing)]
        [InlineData(State.NoInfo, 0, false, State.Empty)]
        [InlineData(State.NoInfo, 0, true, State.NoInfo)]
        [InlineData(State.VersionTooLow, 46, true, State.Save)]  // rechecked against the range
        [InlineData(State.VersionTooLow, 30, true, State.VersionTooLow)]
        public void CheckSavesFollowsTheFilesOnDisk(State stored, int saveVersion, bool fileExists, State expected) {
            // ApplicationManager is started before any save file name is asked for.
            Add<ApplicationManager>().Initialize();
            var slots = Loaded(SlotBlob(5, stored, 1L, saveVersion));
            // Only slot 4 can get a file on disk, and only in the rows that ask for one.
            if (fileExists) File.WriteAllText(WorldManager.GetSaveFileName(4), "save");

            slots.CheckSaves();

            // An Empty slot with a file becomes NoInfo, and a Save without a file becomes Missing.
            // NoInfo without a file becomes Empty. A VersionTooLow slot with a file is checked
            // again: it becomes Save at 46 and stays too low at 30.
            Assert.Equal(expected, slots.slots[4].State);
        }
    }
}
