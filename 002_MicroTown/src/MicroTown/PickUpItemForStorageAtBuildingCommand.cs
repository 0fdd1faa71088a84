/*
 * A saveable timed command for a unit picking up an item to store at a building on behalf of a
 * task. It matches the delivery and supply pick-up commands in purpose, animation and countdown,
 * and differs only in its "Storing" description.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class PickUpItemForStorageAtBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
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
                return ("Storing [I=" + this.Item.ItemDefinition.designation + "]");
            }
        }
        
        [Save]
        public Task Task {
            get;
            private set;
        }
        
        /// <summary>
        /// A plain Building, not a slot, matching the ICommandWithBuilding interface this command
        /// implements.
        /// </summary>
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
        
        public PickUpItemForStorageAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration) {
            this.Task = task;
            this.Building = building;
            this.Item = item;
            this._timeLeft = duration;
        }
        
        [LoadConstructor]
        private PickUpItemForStorageAtBuildingCommand() {
        }
        
        /// <summary>
        /// Counts down in unscaled time; for example, 1.5 at ticks of 0.5 returns true on the third
        /// call, when the remainder reaches exactly zero.
        /// </summary>
        public bool Perform(float deltaTime) {
            this._timeLeft -= deltaTime;
            return (this._timeLeft <= 0f);
        }
    }
}
