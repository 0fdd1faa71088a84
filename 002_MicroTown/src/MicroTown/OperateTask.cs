using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: The unit will perform a task at the given building.
    /// </summary>
    [Saveable]
    public class OperateTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession
    {

        /// <summary>
        /// The building slot to occupy.
        /// </summary>
        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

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
            // Operating yields no item. Only the work time matters.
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
            get { return UnitOccupation.Worker; }
        }

        /// <summary>
        /// The required profession.
        /// </summary>
        public UnitProfession TaskProfession
        {
            // Worker occupation and Worker profession are both required.
            get { return UnitProfession.Worker; }
        }

        public override string DescriptionString
        {
            get
            {
                // This fixed text is shared with ConsumeItemTask and ConvertItemTask.
                return "Work at building";
            }
        }

        /// <summary>
        /// Only the slot and the work time are needed. No item is involved.
        /// </summary>
        public OperateTask([NotNull] BuildingSlot building, float workDuration)
        {
            this.BuildingSlot = building;
            this.WorkDuration = workDuration;
        }
        
        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private OperateTask()
        {
        }
    }
}
