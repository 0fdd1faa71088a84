/*
 * A saveable timed command for a unit picking up an item to supply a building on behalf of a task.
 * Apart from its type it matches the delivery pick-up command: the Delivering purpose, the
 * "Picking" animation, the same description text and the same countdown.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class PickUpItemForSupplyAtBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
        [Save]
        private float _timeLeft;
        
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Delivering;
            }
        }
        
        public override string AnimationName {
            get {
                return "Picking";
            }
        }
        
        public override string DescriptionString {
            get {
                return ("Delivering [I=" + this.Item.ItemDefinition.designation + "]");
            }
        }
        
        [Save]
        public Task Task {
            get;
            private set;
        }
        
        [Save]
        public Building Building {
            get;
            private set;
        }
        
        [Save]
        public Item Item {
            get;
            private set;
        }
        
        /// <summary>
        /// All references are stored as given, and the remaining time starts at the full duration.
        /// </summary>
        public PickUpItemForSupplyAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration) {
            this.Task = task;
            this.Building = building;
            this.Item = item;
            this._timeLeft = duration;
        }
        
        [LoadConstructor]
        private PickUpItemForSupplyAtBuildingCommand() {
        }
        
        /// <summary>
        /// Returns true once the remainder is zero or below; for example, 0.8 at ticks of 0.5
        /// finishes on the second call at -0.2.
        /// </summary>
        public bool Perform(float deltaTime) {
            this._timeLeft -= deltaTime;
            return (this._timeLeft <= 0f);
        }
    }
}
