using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: This unit will go pick up the item from its original location and deliver it to the building.
    /// </summary> 
    [Saveable]
    public class DeliverInputItemToBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithItem
    {

        /// <summary>
        /// The building to which to deliver the item.
        /// </summary>
        [Save]
        public Building Building { get; private set; }

        /// <summary>
        /// The item to deliver.
        /// </summary>
        [Save]
        public Item Item { get; private set; }

        /// <summary>
        /// Whether the delivery of item as output is enabled.
        /// </summary>
        public bool ProducesOutputItem
        {
            get { return false; }
        }

        /// <summary>
        /// The output item.
        /// </summary>
        public ItemDefinition ProducedOutputItem
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the delivery of item as input is enabled.
        /// </summary>
        public bool ProducesInputItem
        {
            // Always true, because the item ends up inside the target building as input.
            get { return true; }
        }

        /// <summary>
        /// The input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Reads the carried Item's definition each time, so it follows whatever Item currently
            // holds.
            get { return Item.ItemDefinition; }
        }

        /// <summary>
        /// The required occupation.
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
            // The delivery is done by a Carrier with Worker occupation.
            get { return UnitProfession.Carrier; }
        }

        public override string DescriptionString
        {
            // The description names the carried item's type.
            get { return "Deliver [I=" + Item.ItemDefinition.designation + "]"; }
        }

        /// <summary>
        /// The item is picked up from wherever it currently is and brought to this building.
        /// </summary>
        public DeliverInputItemToBuildingTask([NotNull] Building building, [NotNull] Item item)
        {
            this.Building = building;
            this.Item = item;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private DeliverInputItemToBuildingTask()
        {
        }

        /// <summary>
        /// Called when the item disappears mid-delivery. Item becomes null.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
    }
}
