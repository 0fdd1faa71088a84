/*
 * A saveable timed command for a unit dropping an item at an auxiliary building for processing,
 * tied to a task and building slot. It shows the fixed "Dropping" animation. It shares its
 * description text with the carry and fetch commands for auxiliary buildings, so the text alone
 * does not tell these steps apart.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class DropItemForProcessingAtAuxiliaryBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding, ICommandWithItem {
        /// <summary>
        /// Only a countdown is kept, with no total duration, because nothing here reports progress.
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
                return "Dropping";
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
        
        public DropItemForProcessingAtAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Building auxiliaryBuilding, [NotNull] Item item, float duration) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.Item = item;
            this.AuxiliaryBuilding = auxiliaryBuilding;
            this._timeLeft = duration;
        }
        
        [LoadConstructor]
        private DropItemForProcessingAtAuxiliaryBuildingCommand() {
        }
        
        /// <summary>
        /// Counts down in plain time, not scaled by building efficiency. For example, duration 0.5
        /// with two ticks of 0.3 reaches -0.1 and returns true on the second call. A duration of
        /// zero or less finishes on the first call.
        /// </summary>
        public bool Perform(float deltaTime) {
            this._timeLeft -= deltaTime;
            return (this._timeLeft <= 0f);
        }
    }
}
