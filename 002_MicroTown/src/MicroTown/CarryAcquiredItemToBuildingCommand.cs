/*
 * A saveable pathfinding command for a unit carrying an item it already holds to a building slot,
 * on behalf of a task. The base class tracks the searching, following and arrival phases. This
 * class supplies only the carrying walk animation, the Working purpose and a description built
 * from the item's designation, so Item must be non-null whenever DescriptionString is read.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class CarryAcquiredItemToBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot, ICommandWithItem {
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
        /// How the item is handed over at the building; it is stored as given and saved, and
        /// nothing in this class reads it.
        /// </summary>
        [Save]
        public BuildingDefinition.ItemDeliveryMethod Delivery {
            get;
            private set;
        }
        
        public CarryAcquiredItemToBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Item item, BuildingDefinition.ItemDeliveryMethod delivery) : 
                base(true) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Item = item;
            this.Delivery = delivery;
        }
        
        /// <summary>
        /// Parameterless load constructor; it sets no properties, so Task, BuildingSlot, Item and
        /// Delivery stay null or default here.
        /// </summary>
        [LoadConstructor]
        private CarryAcquiredItemToBuildingCommand() : 
                base(true) {
        }
    }
}
