using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: A unit will gather the item from its original location, then move to a new position and
    /// consume the item in the process of creating a new prop.
    /// </summary> 
    [Saveable]
    public class PlacePropWithItemTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithItem, ITaskWithTile
    {

        /// <summary>
        /// The building slot to occupy.
        /// </summary>
        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        /// <summary>
        /// The coordinate of the tile to create the prop on.
        /// </summary>
        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        /// <summary>
        /// The item to hold.
        /// </summary>
        [Save]
        public Item Item { get; private set; }
        /// <summary>
        /// The tile to create the prop on.
        /// </summary>
        [Save]
        public Tile Tile { get; private set; }

        /// <summary>
        /// The prop definition to create when the unit will reach its destination.
        /// </summary>
        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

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
            // The item is consumed to make a prop, so no item is reported as output or input.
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
                // Uses PropDefinition, which the constructor requires to be non-null.
                return "Plant &" + PropDefinition.designation + "&";
            }
        }

        /// <summary>
        /// The item is picked up first and consumed at Tile or Coord, where a prop of
        /// PropDefinition is created. Coord and Tile are not checked against each other here.
        /// </summary>
        public PlacePropWithItemTask(
            [NotNull] BuildingSlot building,
            QuickCoord.Coord coord,
            [NotNull] Item item,
            [NotNull] Tile tile,
            [NotNull] PropDefinition propDefinition,
            float workDuration
        )
        {
            this.Coord = coord;
            this.Item = item;
            this.Tile = tile;
            this.PropDefinition = propDefinition;
            this.WorkDuration = workDuration;
            this.BuildingSlot = building;
        }
        
        /// <summary>
        /// Empty constructor used by QuickSaver when loading. PropDefinition is restored as an
        /// external reference.
        /// </summary>
        [LoadConstructor]
        private PlacePropWithItemTask()
        {
        }

        /// <summary>
        /// Called when the held item disappears before planting. Item becomes null, while the tile
        /// and the prop definition stay unchanged.
        /// </summary>
        public void ItemRemoved()
        {
            Item = null;
        }
    }
}
