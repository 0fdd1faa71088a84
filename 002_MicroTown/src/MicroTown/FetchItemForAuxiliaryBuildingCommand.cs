/*
 * A saveable pathfinding command that moves a unit on behalf of a task toward delivering an item
 * to an auxiliary building, keeping its building slot. It walks with the plain walking animation
 * rather than the carrying one used by the carry commands. Its description already reads as the
 * full delivery of the item to the auxiliary building.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class FetchItemForAuxiliaryBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding, ICommandWithItem {
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string DescriptionString {
            get {
                return (((("Delivering [I=" + this.Item.ItemDefinition.designation + "]") 
                            + " to [B=") 
                            + this.AuxiliaryBuilding.BuildingDefinition.designation) 
                            + "]");
            }
        }
        
        /// <summary>
        /// Walking, not Carrying: among the pathfinding commands here that hold an item, this is
        /// the only one that walks without the carrying animation.
        /// </summary>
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
        
        [Save]
        public Item Item {
            get;
            private set;
        }
        
        public FetchItemForAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Building auxiliaryBuilding, [NotNull] Item item) : 
                base(true) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Item = item;
            this.AuxiliaryBuilding = auxiliaryBuilding;
        }
        
        /// <summary>
        /// Load constructor; all four saved properties stay null here, and because it chains to
        /// base(true) the phase is set to Searching.
        /// </summary>
        [LoadConstructor]
        private FetchItemForAuxiliaryBuildingCommand() : 
                base(true) {
        }
    }
}
