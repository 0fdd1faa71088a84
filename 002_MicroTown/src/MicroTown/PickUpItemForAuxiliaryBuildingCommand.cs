/*
 * A saveable timed command for a unit picking up an item for an auxiliary building, tied to a task
 * and building slot. It shows the fixed "Picking" animation and counts down a plain duration with
 * Perform. It shares its description with the other auxiliary delivery commands, naming both the
 * item and the auxiliary building.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class PickUpItemForAuxiliaryBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding, ICommandWithItem {
        /// <summary>
        /// Remaining seconds only; no total is kept and no building is told of progress.
        /// </summary>
        [Save]
        private float _timeLeft;
        
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string AnimationName {
            get {
                return "Picking";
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
        
        public PickUpItemForAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Building auxiliaryBuilding, [NotNull] Item item, float duration) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Item = item;
            this.AuxiliaryBuilding = auxiliaryBuilding;
            this._timeLeft = duration;
        }
        
        [LoadConstructor]
        private PickUpItemForAuxiliaryBuildingCommand() {
        }
        
        /// <summary>
        /// Not scaled by efficiency, unlike the operation commands. For example, duration 1 with
        /// ticks of 0.4 leaves 0.6, then 0.2, then -0.2, and returns true on the third call.
        /// </summary>
        public bool Perform(float deltaTime) {
            this._timeLeft -= deltaTime;
            return (this._timeLeft <= 0f);
        }
    }
}
