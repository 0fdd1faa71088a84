using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: consume and convert the specified item to the specified type at an auxiliary building (building which isn't the one that provides the job).
    ///
    /// The item can either be delivered directly to the building
    /// as an input item, or it can be hauled away by a carrier as an output item.
    ///
    /// Unit picks up the item and converts into the specified item definition.
    /// </summary> 
    [Saveable]
    public class ConvertItemAtAuxiliaryBuildingTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithAuxiliaryBuilding, ITaskWithItem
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
            // Only AsOutput routes the converted item to a carrier. Any other mode, including
            // AsInput, leaves this false.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput; }
        }

        /// <summary>
        /// The produced output item.
        /// </summary>
        public ItemDefinition ProducedOutputItem
        {
            // Returns null unless AsOutput. Otherwise it gives the target ItemDefinition, not the
            // definition of the held Item.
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
            // AsInput means the converted item goes straight into the building instead of being
            // hauled.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsInput; }
        }
        
        /// <summary>
        /// The produced input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Returns null unless AsInput. Exactly one of the two produced-item properties can
            // carry ItemDefinition.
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
                // The description names the auxiliary building, where the conversion happens.
                return "Work at [B=" + AuxiliaryBuilding.BuildingDefinition.designation + "]";
            }
        }

        /// <summary>
        /// Item is what the unit picks up. ItemDefinition is what it becomes, which may be a
        /// different type. BuildingSlot provides the job, and AuxiliaryBuilding is where the work
        /// is done.
        /// </summary>
        public ConvertItemAtAuxiliaryBuildingTask([NotNull] BuildingSlot building, [NotNull] Building auxiliaryBuilding, [NotNull] Item item, [NotNull] ItemDefinition itemDefinition, float workDuration, BuildingDefinition.ItemDeliveryMethod delivery)
        {
            this.Item = item;
            this.ItemDefinition = itemDefinition;
            this.WorkDuration = workDuration;
            this.Delivery = delivery;
            this.BuildingSlot = building;
            this.AuxiliaryBuilding = auxiliaryBuilding;
        }

        /// <summary>
        /// Empty constructor for loading. ItemDefinition is restored as an external reference, not
        /// copied into the save.
        /// </summary>
        [LoadConstructor]
        private ConvertItemAtAuxiliaryBuildingTask()
        {
        }

        /// <summary>
        /// Clears the held item when it disappears before conversion. The target definition and the
        /// delivery mode stay unchanged.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
    }
}
