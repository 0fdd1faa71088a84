using System.IO;
using System.Linq;
using MicroTown;
using SystemSaver;
using Xunit;

namespace Tests.MicroTownGame {
    [Collection("Engine")]
    public class ProfileTests : GameFixture {
        private static readonly System.Type[] Saveables = { typeof(ApplicationManager), typeof(SlotManager), typeof(Statistics) };

        private static void AssertAllSlotsEmpty() {
            Assert.Equal(SlotManager.slotCount, SlotManager.Instance.slots.Length);
            Assert.All(SlotManager.Instance.slots, s => Assert.Equal(SlotManager.SlotState.Empty, s.State));
        }

        [Fact]
        public void SystemMissingFromProfileGetsNewDataWhileOthersLoad() {
            var old = new SaveBox();
            old.AppendBlob("ST", new SaveBlob(1));
            old.Upload(new BinaryFileSaveProvider(ProfilePath), 5);

            StartGame(Saveables);

            AssertAllSlotsEmpty();
        }
    }
}
