using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: a carrier delivers a supply item to a building. Its interfaces match
    /// DeliverInputItemToBuildingTask.
    /// </summary>
    [Saveable]
    public class DeliverSupplyItemToBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithItem
    {

        /// <summary>
        /// The building to supply.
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
            // Always true, because the item arrives at the building as input.
            get { return true; }
        }

        /// <summary>
        /// The input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Taken from the carried Item when read, which requires Item to be set.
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
        /// Both the target building and the item are required.
        /// </summary>
        public DeliverSupplyItemToBuildingTask([NotNull] Building building, [NotNull] Item item)
        {
            this.Building = building;
            this.Item = item;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private DeliverSupplyItemToBuildingTask()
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
