using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: The unit must chop the tree, producing an item.
    /// 
    /// The item can either be delivered directly to the building as an input item, or
    /// it can be hauled away by a carrier as an output item.
    /// </summary>
    [Saveable]
    public class ChopTreeTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithProp
    {

        /// <summary>
        /// The building slot.
        /// </summary>
        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        /// <summary>
        /// The prop that will be chopped.
        /// </summary>
        [Save]
        public Prop Prop { get; private set; }

        /// <summary>
        /// The prop definition.
        /// </summary>
        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        /// <summary>
        /// The item that will be produced when the prop is felled.
        /// </summary>
        [SaveExternal]
        public ItemDefinition ItemDefinition { get; private set; }

        /// <summary>
        /// The duration of working.
        /// </summary>
        [Save]
        public float WorkDuration { get; private set; }

        /// <summary>
        /// Whether the tree should be delivered to the building as input, or
        /// hauled away as object.
        /// </summary>
        [Save]
        public BuildingDefinition.ItemDeliveryMethod Delivery { get; private set; }

        /// <summary>
        /// Whether the tree should produces an output item.
        /// </summary>
        public bool ProducesOutputItem
        {
            // Only AsOutput counts here. Any other delivery mode, including AsInput, makes this
            // false, so a task never reports both an output and an input item.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput; }
        }

        /// <summary>
        /// The output item.
        /// </summary>
        public ItemDefinition ProducedOutputItem
        {
            // Returns null unless the delivery is AsOutput, so callers can use this alone to tell
            // whether a carrier must haul the item away.
            get {
                if (!ProducesOutputItem)
                {
                    return null;
                }

                return ItemDefinition;
            }
        }

        /// <summary>
        /// Whether the tree should produce an input item.
        /// </summary>
        public bool ProducesInputItem
        {
            // Mirrors ProducesOutputItem. Only AsInput makes the felled item go straight into the
            // building.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsInput; }
        }


        /// <summary>
        /// The input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Returns null unless the delivery is AsInput. The same ItemDefinition is exposed
            // through exactly one of the two produced-item properties.
            get {
                if (!ProducesInputItem)
                {
                    return null;
                }

                return ItemDefinition;
            }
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
            get { return UnitProfession.Worker; }
        }

        public override string DescriptionString
        {
            get
            {
                // Prop is cleared by PropRemoved, so the description falls back to generic text
                // instead of reading a missing prop.
                if (Prop == null)
                {
                    return "Chop a tree";
                }

                // This uses the prop's own definition, not the saved PropDefinition property.
                return "Chop [P=" + Prop.PropDefinition.designation + "]";
            }
        }

        /// <summary>
        /// The constructor never sets PropDefinition, so it stays null unless it is set through
        /// loading.
        /// </summary>
        public ChopTreeTask([NotNull] Prop prop, [NotNull] BuildingSlot building, ItemDefinition itemDefinition, float workDuration, BuildingDefinition.ItemDeliveryMethod delivery)
        {
            this.Prop = prop;
            this.BuildingSlot = building;
            this.ItemDefinition = itemDefinition;
            this.WorkDuration = workDuration;
            this.Delivery = delivery;
        }

        /// <summary>
        /// QuickSaver uses this empty constructor when loading and then fills the [Save] and
        /// [SaveExternal] members.
        /// </summary>
        [LoadConstructor]
        private ChopTreeTask()
        {
        }

        /// <summary>
        /// Called when the tree disappears before the task ends. Afterwards Prop is null, and
        /// readers of Prop must expect that.
        /// </summary>
        public void PropRemoved()
        {
            Prop = null;
        }
    }
}
