/*
 * A saveable pathfinding command for a unit carrying an item for processing to an auxiliary
 * building, keeping the task and building slot it works for. Walking uses the carrying animation
 * and the purpose is always Working. The description names both the item and the auxiliary
 * building, so both must be non-null whenever it is read.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class CarryItemToProcessingAtAuxiliaryBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding, ICommandWithItem {
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string DescriptionString {
            get {
                // Yields text of the form "Delivering [I=X] to [B=Y]", with X the item's
                // designation and Y the auxiliary building's designation; the bracket tags are
                // kept verbatim.
                return (((("Delivering [I=" + this.Item.ItemDefinition.designation + "]") 
                            + " to [B=") 
                            + this.AuxiliaryBuilding.BuildingDefinition.designation) 
                            + "]");
            }
        }
        
        protected override BaseWalkAnimation WalkAnimation {
            get {
                return BaseWalkAnimation.Carrying;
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
        
        public CarryItemToProcessingAtAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Building auxiliaryBuilding, [NotNull] Item item) : 
                base(true) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Item = item;
            this.AuxiliaryBuilding = auxiliaryBuilding;
        }
        
        /// <summary>
        /// Load constructor; it sets nothing, so all four saved properties are null here.
        /// </summary>
        [LoadConstructor]
        private CarryItemToProcessingAtAuxiliaryBuildingCommand() : 
                base(true) {
        }
    }
}
