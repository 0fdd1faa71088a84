using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: Consume input item at a building.
    /// 
    /// This task does not supply the item.
    /// 
    /// The item is consumed, and no item is produced as a result.
    /// </summary>
    [Saveable]
    public class ConsumeItemTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithItem
    {

        /// <summary>
        /// The building slot to occupy.
        /// </summary>
        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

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
            // Consumption yields nothing, so both output and input stay false, and both produced
            // items stay null.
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
            get { return UnitProfession.Worker; }
        }

        public override string DescriptionString
        {
            get
            {
                // The description is fixed and does not name the building or the item.
                return "Work at building";
            }
        }

        /// <summary>
        /// The item is not supplied by this task. It must already be available to the building
        /// slot.
        /// </summary>
        public ConsumeItemTask([NotNull] BuildingSlot building, [NotNull] Item item, float workDuration)
        {
            this.Item = item;
            this.WorkDuration = workDuration;
            this.BuildingSlot = building;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private ConsumeItemTask()
        {
        }

        /// <summary>
        /// Clears the reference once the item no longer exists. Later reads of Item return null.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
    }
}
