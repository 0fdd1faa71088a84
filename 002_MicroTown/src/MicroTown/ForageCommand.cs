/*
 * A saveable timed command for a unit foraging at a tile and coordinate, tied to a task and
 * building slot. It shows the fixed "Foraging" animation and text, and Perform counts down the
 * time given at construction.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    using QuickCoord;
    
    [Saveable]
    public class ForageCommand : Command, ICommandForTask, ICommandWithBuildingSlot, ICommandWithTile {
        [Save]
        private float _timeLeft;
        
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string AnimationName {
            get {
                return "Foraging";
            }
        }
        
        public override string DescriptionString {
            get {
                return "Foraging";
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
        
        /// <summary>
        /// Stored alongside Tile as given; nothing here checks that the two refer to the same
        /// place.
        /// </summary>
        [Save]
        public Coord Coord {
            get;
            private set;
        }
        
        public ForageCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Tile tile, Coord coord, float timeLeft) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Tile = tile;
            this.Coord = coord;
            this._timeLeft = timeLeft;
        }
        
        [LoadConstructor]
        private ForageCommand() {
        }
        
        /// <summary>
        /// Returns true when the countdown reaches zero or below. The countdown is not scaled by
        /// efficiency, so 2 seconds at ticks of 0.5 finishes on the fourth call.
        /// </summary>
        public bool Perform(float deltaTime) {
            this._timeLeft -= deltaTime;
            return (this._timeLeft <= 0f);
        }
    }
}
