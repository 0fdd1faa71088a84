/*
 * A saveable timed command for a unit picking up an item for delivery to a building on behalf of a
 * task. It counts as Delivering rather than Working and holds a plain Building instead of a
 * building slot. It shows the "Picking" animation while Perform counts down.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class PickUpItemForDeliveryToBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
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
        /// The duration becomes the countdown directly, so a duration of zero or less finishes on
        /// the first Perform.
        /// </summary>
        public PickUpItemForDeliveryToBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration) {
            this.Task = task;
            this.Building = building;
            this.Item = item;
            this._timeLeft = duration;
        }
        
        [LoadConstructor]
        private PickUpItemForDeliveryToBuildingCommand() {
        }
        
        /// <summary>
        /// Returns true at zero or below; for example, 0.3 at ticks of 0.2 finishes on the second
        /// call.
        /// </summary>
        public bool Perform(float deltaTime) {
            this._timeLeft -= deltaTime;
            return (this._timeLeft <= 0f);
        }
    }
}
