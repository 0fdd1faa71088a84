/*
 * A saveable timed command for a unit operating the building of its own slot on behalf of a task.
 * Unlike the auxiliary variant, the same building supplies the efficiency, receives the progress
 * and names the animation and the description.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class DoOperationAtBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot {
        /// <summary>
        /// The initial duration, passed together with the remaining time to BeingOperated on every
        /// tick.
        /// </summary>
        [Save]
        private float _duration;

        [Save]
        private float _timeLeft;
        
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Working;
            }
        }
        
        public override string AnimationName {
            get {
                return this.BuildingSlot.Building.GetUnitOperationAnimation();
            }
        }
        
        public override string DescriptionString {
            get {
                return ("Working at [B=" + this.BuildingSlot.Building.BuildingDefinition.designation + "]");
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
        
        public DoOperationAtBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, float duration) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this._timeLeft = duration;
            this._duration = duration;
        }
        
        [LoadConstructor]
        private DoOperationAtBuildingCommand() {
        }
        
        /// <summary>
        /// Efficiency scales the elapsed time, so an efficiency of 0 stalls progress. For example,
        /// duration 3 with deltaTime 1 and efficiency 1 reaches 0 on the third call, which returns
        /// true.
        /// </summary>
        public bool Perform(float deltaTime) {
            float efficiency = this.BuildingSlot.Building.SpendWorkEfficiency(deltaTime);
            this._timeLeft -= (deltaTime * efficiency);
            this.BuildingSlot.Building.BeingOperated(this._timeLeft, this._duration);
            return (this._timeLeft <= 0f);
        }
    }
}
