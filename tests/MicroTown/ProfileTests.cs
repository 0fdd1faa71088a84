/*
 * Starts the game on a profile file, written beforehand, that holds a statistics blob but no slots
 * blob. It checks that SlotManager falls back to new data while statistics still receives its
 * stored blob.
 */
using System.IO;
using System.Linq;
using MicroTown;
using SystemSaver;
using Xunit;

namespace Tests.MicroTownGame {
    [Collection("Engine")]
    public class ProfileTests : GameFixture {
        // Statistics keeps nothing it loads; this one keeps the blob the game hands it.
        private class StatisticsKeepingItsBlob : Statistics {
            public SaveBlob Loaded;

            public override void DistributeLoadedData(SaveBlob blob, LoadReason reason) => Loaded = blob;
        }

        private static void AssertAllSlotsEmpty() {
            Assert.Equal(SlotManager.slotCount, SlotManager.Instance.slots.Length);
            Assert.All(SlotManager.Instance.slots, s => Assert.Equal(SlotManager.SlotState.Empty, s.State));
        }

        [Fact]
        public void SystemMissingFromProfileGetsNewDataWhileOthersLoad() {
            var old = new SaveBox();
            var statistics = new SaveBlob(1);
            statistics.SetInt("marker", 7);
            old.AppendBlob("ST", statistics);
            // Written to ProfilePath before StartGame, so the game reads it during startup.
            old.Upload(new BinaryFileSaveProvider(ProfilePath), 5);

            StartGame(typeof(ApplicationManager), typeof(SlotManager), typeof(StatisticsKeepingItsBlob));

            AssertAllSlotsEmpty();
            // The marker 7 shows that the blob handed over is the one stored under ST.
            Assert.Equal(7, ((StatisticsKeepingItsBlob)Statistics.Instance).Loaded.GetInt("marker"));
        }
    }
}
