/*
 * A saveable pathfinding command for a unit carrying an item to be processed at the building of
 * its own slot, on behalf of a task. Unlike the auxiliary variant it holds no second building, so
 * the description names only the item, and walking uses the carrying animation.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class CarryItemToProcessingAtBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot, ICommandWithItem {
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string DescriptionString {
            get {
                return ("Delivering [I=" + this.Item.ItemDefinition.designation + "]");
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
        public Item Item {
            get;
            private set;
        }
        
        /// <summary>
        /// All three arguments are stored as given; the NotNull marks are annotations and perform
        /// no check at run time.
        /// </summary>
        public CarryItemToProcessingAtBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Item item) : 
                base(true) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Item = item;
        }
        
        [LoadConstructor]
        private CarryItemToProcessingAtBuildingCommand() : 
                base(true) {
        }
    }
}
