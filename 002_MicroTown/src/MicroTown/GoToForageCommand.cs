/*
 * A saveable pathfinding command that walks a unit toward a tile and coordinate for a foraging
 * task, keeping its building slot. It carries the same Tile and Coord that ForageCommand takes,
 * and it uses the fixed "Going to forage" text and the plain walk animation.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    using QuickCoord;
    
    [Saveable]
    public class GoToForageCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot, ICommandWithTile {
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string DescriptionString {
            get {
                return "Going to forage";
            }
        }
        
        protected override BaseWalkAnimation WalkAnimation {
            get {
                return BaseWalkAnimation.Walking;
            }
        }
        
        [Save]
        public Task Task {
            get;
            private set;
        }
        
        [Save]
        public BuildingSlot BuildingSlot {
            get;
            private set;
        }
        
        [Save]
        public Tile Tile {
            get;
            private set;
        }
        
        [Save]
        public Coord Coord {
            get;
            private set;
        }
        
        /// <summary>
        /// Takes no duration; the timing belongs to ForageCommand, which takes the same task, slot,
        /// tile and coordinate plus a time.
        /// </summary>
        public GoToForageCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Tile tile, Coord coord) : 
                base(true) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Tile = tile;
            this.Coord = coord;
        }
        
        [LoadConstructor]
        private GoToForageCommand() : 
                base(true) {
        }
    }
}
