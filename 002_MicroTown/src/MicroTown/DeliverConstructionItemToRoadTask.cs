using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: a carrier delivers a construction item to a road. It declares occupation and input,
    /// but it has no ITaskWithProfession or output interface.
    /// </summary>
    [Saveable]
    public class DeliverConstructionItemToRoadTask : Task, ITaskWithRoad, ITaskWithOccupation, ITaskWithPotentialInput, ITaskWithItem, ITaskWithProfession
    {

        /// <summary>
        /// The road to which to deliver the item.
        /// </summary>
        [Save]
        public Road Road { get; private set; }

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
            // Always true, because the delivered item is an input to the road.
            get { return true; }
        }

        /// <summary>
        /// The input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Taken from the carried Item when it is read, which requires Item to be present.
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
            get { return UnitProfession.Carrier; }
        }

        public override string DescriptionString
        {
            // The description names the carried item's type.
            get { return "Deliver [I=" + Item.ItemDefinition.designation + "]"; }
        }

        /// <summary>
        /// Both the road and the item are required.
        /// </summary>
        public DeliverConstructionItemToRoadTask([NotNull] Road road, [NotNull] Item item)
        {
            this.Road = road;
            this.Item = item;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private DeliverConstructionItemToRoadTask()
        {
        }

        /// <summary>
        /// Called when the carried item disappears. It leaves Item null for later readers.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
    }
}
