using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: The unit will pick up the item and convert it into an item of the
    /// specified item definition.
    ///
    /// The item can either be delivered directly to the building as an input item, or
    /// it can be hauled away by a carrier as an output item.
    /// </summary> 
    [Saveable]
    public class ConvertItemTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithItem
    {

        /// <summary>
        /// The building slot to occupy.
        /// </summary>
        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        /// <summary>
        /// The item to hold.
        /// </summary>
        [Save]
        public Item Item { get; private set; }

        /// <summary>
        /// The item to return.
        /// </summary>
        [SaveExternal]
        public ItemDefinition ItemDefinition { get; private set; }

        /// <summary>
        /// The duration of working.
        /// </summary>
        [Save]
        public float WorkDuration { get; private set; }

        /// <summary>
        /// Whether the occupant should return the item as an output item.
        /// </summary>
        [Save]
        public BuildingDefinition.ItemDeliveryMethod Delivery { get; private set; }

        /// <summary>
        /// Whether the occupant should produce an output item.
        /// </summary>
        public bool ProducesOutputItem
        {
            // Only AsOutput sends the result to a carrier. The two produced-item properties never
            // both report a value.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput; }
        }

        /// <summary>
        /// The produced output item.
        /// </summary>
        public ItemDefinition ProducedOutputItem
        {
            // Returns null unless AsOutput. The value is the conversion target, not the held
            // Item's own definition.
            get {
                if (!ProducesOutputItem) {
                    return null;
                }

                return ItemDefinition;
            }
        }

        /// <summary>
        /// Whether the occupant should produce an input item.
        /// </summary>
        public bool ProducesInputItem
        {
            // AsInput delivers the converted item straight into the building.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsInput; }
        }
        
        /// <summary>
        /// The produced input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Returns null unless AsInput. Otherwise returns the conversion target definition.
            get {
                if (!ProducesInputItem) {
                    return null;
                }

                return ItemDefinition;
            }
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
                // This fixed text is shared with the other same-building tasks.
                return "Work at building";
            }
        }

        /// <summary>
        /// Item is the source that gets picked up. ItemDefinition is the type it becomes. Delivery
        /// chooses input or output.
        /// </summary>
        public ConvertItemTask([NotNull] BuildingSlot building, [NotNull] Item item, [NotNull] ItemDefinition itemDefinition, float workDuration, BuildingDefinition.ItemDeliveryMethod delivery)
        {
            this.Item = item;
            this.WorkDuration = workDuration;
            this.Delivery = delivery;
            this.ItemDefinition = itemDefinition;
            this.BuildingSlot = building;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private ConvertItemTask()
        {
        }

        /// <summary>
        /// Clears Item when the source item is gone. ItemDefinition and Delivery remain as saved.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
    }
}
