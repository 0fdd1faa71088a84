using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: The unit will gather the item from a tile.
    ///
    /// The item can either be delivered directly to the building
    /// as an input item, or it can be hauled away by a carrier as an output item.
    /// </summary> 
    [Saveable]
    public class ForageTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithTile
    {

        /// <summary>
        /// The building slot to occupy.
        /// </summary>
        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        /// <summary>
        /// The coordinate of a tile to gather from.
        /// </summary>
        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        /// <summary>
        /// The tile to gather from.
        /// </summary>
        [Save]
        public Tile Tile { get; private set; }

        /// <summary>
        /// The duration of working.
        /// </summary>
        [Save]
        public float WorkDuration { get; private set; }

        /// <summary>
        /// The item to return.
        /// </summary>
        [SaveExternal]
        public ItemDefinition ItemDefinition { get; private set; }

        /// <summary>
        /// The probability that the operation will succeed.
        /// </summary>
        [Save]
        public float SuccessProbability { get; private set; }
        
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
            // Only AsOutput hands the gathered item to a carrier. Any other mode leaves this
            // false.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput; }
        }

        /// <summary>
        /// The output item.
        /// </summary>
        public ItemDefinition ProducedOutputItem
        {
            // Returns null unless AsOutput. Otherwise it gives the ItemDefinition to gather, since
            // no Item exists before gathering.
            get {
                if (!ProducesOutputItem)
                {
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
            // AsInput puts the gathered item straight into the building.
            get { return Delivery == BuildingDefinition.ItemDeliveryMethod.AsInput; }
        }

        /// <summary>
        /// The input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            // Returns null unless AsInput. Both produced-item properties share the same
            // ItemDefinition, but only one reports it.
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
                // The description is fixed and does not name the item or the tile.
                return "Forage";
            }
        }

        /// <summary>
        /// Coord and Tile are stored separately, and nothing here checks that they match.
        /// SuccessProbability is stored as given, with no range check, and its range is not
        /// enforced here.
        /// </summary>
        public ForageTask([NotNull] BuildingSlot building, QuickCoord.Coord coord, [NotNull] Tile tile, float workDuration, [NotNull] ItemDefinition itemDefinition, float successProbability, BuildingDefinition.ItemDeliveryMethod delivery)
        {
            this.Coord = coord;
            this.Tile = tile;
            this.WorkDuration = workDuration;
            this.ItemDefinition = itemDefinition;
            this.SuccessProbability = successProbability;
            this.Delivery = delivery;
            this.BuildingSlot = building;
        }
        
        /// <summary>
        /// Empty constructor used by QuickSaver when loading. ItemDefinition is restored as an
        /// external reference.
        /// </summary>
        [LoadConstructor]
        private ForageTask()
        {
        }
    }
}
