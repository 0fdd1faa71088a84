/*
 * A saveable pathfinding command that walks a unit to a building slot for a task while it counts
 * as waiting for work, not as working. It uses the plain walk animation and the fixed "Waiting for
 * work" text, and it needs no target beyond the slot.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    using QuickCoord;

    [Saveable]
    public class GoToOccupyBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot {
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.WaitingForWork;
            }
        }
        
        public override string DescriptionString {
            get {
                return "Waiting for work";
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
        
        /// <summary>
        /// Purpose stays WaitingForWork even though a task is held.
        /// </summary>
        public GoToOccupyBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot) : 
                base(true) {
            this.BuildingSlot = buildingSlot;
            this.Task = task;
        }
        
        [LoadConstructor]
        private GoToOccupyBuildingCommand() : 
                base(true) {
        }
    }
}
