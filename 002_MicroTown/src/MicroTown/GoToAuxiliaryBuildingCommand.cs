/*
 * A saveable pathfinding command that sends a working unit to an auxiliary building for a task and
 * building slot, carrying no item. It walks with the plain animation and idles with the base
 * default while searching or after arrival. Its description names the target building, so
 * AuxiliaryBuilding must be set before that text is read.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class GoToAuxiliaryBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding {
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string DescriptionString {
            get {
                return ("Going to [B=" + this.AuxiliaryBuilding.BuildingDefinition.designation + "]");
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
        public Building AuxiliaryBuilding {
            get;
            private set;
        }
        
        /// <summary>
        /// Only the references are stored; the base constructor puts the command in Searching.
        /// </summary>
        public GoToAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Building auxiliaryBuilding) : 
                base(true) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.AuxiliaryBuilding = auxiliaryBuilding;
        }
        
        [LoadConstructor]
        private GoToAuxiliaryBuildingCommand() : 
                base(true) {
        }
    }
}
