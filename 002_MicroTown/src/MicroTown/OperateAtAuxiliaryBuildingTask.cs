using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: Operate on a building. That building provides the job, but the task will be performed on the specified auxiliary building.
    /// </summary>
    [Saveable]
    public class OperateAtAuxiliaryBuildingTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithAuxiliaryBuilding
    {

        /// <summary>
        /// The building slot to occupy.
        /// </summary>
        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        /// <summary>
        /// The building where the task will be performed.
        /// </summary>
        [Save]
        public Building AuxiliaryBuilding { get; private set; }

        /// <summary>
        /// The duration of working.
        /// </summary>
        [Save]
        public float WorkDuration { get; private set; }

        /// <summary>
        /// Whether the occupant should produce an output item.
        /// </summary>
        public bool ProducesOutputItem
        {
            // Operating produces no item, neither as output nor as input.
            get { return false; }
        }

        /// <summary>
        /// The produced output item.
        /// </summary>
        public ItemDefinition ProducedOutputItem
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the occupant should produce an input item.
        /// </summary>
        public bool ProducesInputItem
        {
            get { return false; }
        }

        /// <summary>
        /// The produced input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            get { return null; }
        }

        /// <summary>
        /// The occupation this task requires.
        /// </summary>
        public UnitOccupation RequiredOccupation
        {
            // Worker occupation and Worker profession are both required.
            get { return UnitOccupation.Worker; }
        }

        /// <summary>
        /// The required profession.
        /// </summary>
        public UnitProfession TaskProfession
        {
            get { return UnitProfession.Worker; }
        }

        public override string DescriptionString
        {
            get
            {
                // The description names the auxiliary building, where the operation happens, not
                // the slot's building.
                return "Work at [B=" + AuxiliaryBuilding.BuildingDefinition.designation + "]";
            }
        }

        /// <summary>
        /// BuildingSlot gives the job, and AuxiliaryBuilding is where the unit works for
        /// WorkDuration.
        /// </summary>
        public OperateAtAuxiliaryBuildingTask([NotNull] BuildingSlot building, [NotNull] Building auxiliaryBuilding, float workDuration)
        {
            this.BuildingSlot = building;
            this.AuxiliaryBuilding = auxiliaryBuilding;
            this.WorkDuration = workDuration;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private OperateAtAuxiliaryBuildingTask()
        {
        }
    }
}
