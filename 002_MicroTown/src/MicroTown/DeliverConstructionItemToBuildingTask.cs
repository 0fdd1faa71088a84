using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: a carrier delivers a construction item to a building being built.
    /// </summary>
    [Saveable]
    public class DeliverConstructionItemToBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithItem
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
            // Always true, because the carried item is an input to the target building.
            get { return true; }
        }

        /// <summary>
        /// The input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Derived from the carried Item each time it is read. This reads Item.ItemDefinition,
            // so Item must be set when it is called.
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
            // Carrier profession, unlike the Builder who does the construction itself.
            get { return UnitProfession.Carrier; }
        }

        public override string DescriptionString
        {
            // The description names the carried item's type.
            get { return "Deliver [I=" + Item.ItemDefinition.designation + "]"; }
        }

        /// <summary>
        /// Both the building and the item are required, and the item keeps its own definition.
        /// </summary>
        public DeliverConstructionItemToBuildingTask([NotNull] Building building, [NotNull] Item item)
        {
            this.Building = building;
            this.Item = item;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private DeliverConstructionItemToBuildingTask()
        {
        }

        /// <summary>
        /// Called when the carried item disappears. Item becomes null, and ProducedInputItem and
        /// the description read it.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
    }
}
