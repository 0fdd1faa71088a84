/*
 * Idle command that keeps a unit at a building slot with the WaitingForWork purpose and the
 * "Idling" animation. It holds no Task and no timer, only the saved BuildingSlot.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown {
    [Saveable]
    public class WaitForTaskAtBuildingCommand : Command, ICommandWithBuildingSlot, ITaskWaitingCommand {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.WaitingForWork;
        public override string AnimationName => "Idling";

        public override string DescriptionString => "Waiting for work";

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        public WaitForTaskAtBuildingCommand([NotNull] BuildingSlot buildingSlot) {
            BuildingSlot = buildingSlot;
        }

        /// <summary>
        /// Public here, unlike the private load constructors of the task commands.
        /// </summary>
        [LoadConstructor]
        public WaitForTaskAtBuildingCommand() {
        }
    }
}
