using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: Consume input item at a building. That building provides the job, but the task will be consumed at the specified auxiliary building.
    /// 
    /// This task does not supply the item.
    /// 
    /// The item is consumed, and no item is produced as a result.
    /// </summary>
    [Saveable]
    public class ConsumeItemAtAuxiliaryBuildingTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithAuxiliaryBuilding, ITaskWithItem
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
        /// The item to consume.
        /// </summary>
        [Save]
        public Item Item { get; private set; }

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
            // The item is consumed outright, so neither produced-item property ever reports
            // anything.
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
                // The description names the auxiliary building where the work happens, not the
                // building owning the slot.
                return "Work at [B=" + AuxiliaryBuilding.BuildingDefinition.designation + "]";
            }
        }

        /// <summary>
        /// BuildingSlot ties the unit to the job's building, while AuxiliaryBuilding is where the
        /// item is consumed. The two may differ.
        /// </summary>
        public ConsumeItemAtAuxiliaryBuildingTask([NotNull] BuildingSlot building, [NotNull] Building auxiliaryBuilding, [NotNull] Item item, float workDuration)
        {
            this.Item = item;
            this.WorkDuration = workDuration;
            this.BuildingSlot = building;
            this.AuxiliaryBuilding = auxiliaryBuilding;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private ConsumeItemAtAuxiliaryBuildingTask()
        {
        }

        /// <summary>
        /// Called when the held item disappears before consumption. Item becomes null, so code
        /// reading Item afterwards must allow for that.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
        
    }
}
