/*
 * A saveable timed command for a unit working at an auxiliary building on behalf of a task and
 * building slot. On each tick, Perform draws an efficiency factor from the slot's own building and
 * counts down the remaining time by that factor. It then reports progress to the auxiliary
 * building, which also supplies the animation name.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class DoOperationAtAuxiliaryBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding {
        /// <summary>
        /// Full length of the operation, kept so that each tick can report the remaining time
        /// against the total.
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
                return this.AuxiliaryBuilding.GetUnitOperationAnimation();
            }
        }
        
        public override string DescriptionString {
            get {
                return ("Working at [B=" + this.AuxiliaryBuilding.BuildingDefinition.designation + "]");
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
        
        public DoOperationAtAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Building auxiliaryBuilding, float duration) {
            this.Task = task;
            this.BuildingSlot = buildingSlot;
            this.AuxiliaryBuilding = auxiliaryBuilding;
            this._timeLeft = duration;
            this._duration = duration;
        }
        
        [LoadConstructor]
        private DoOperationAtAuxiliaryBuildingCommand() {
        }
        
        /// <summary>
        /// Returns true once the time runs out. For example, with duration 2, deltaTime 0.5 and
        /// efficiency 0.8, the remainder drops by 0.4 to 1.6. The remaining time can end below zero
        /// and is passed on as it is.
        /// </summary>
        public bool Perform(float deltaTime) {
            float efficiency = this.BuildingSlot.Building.SpendWorkEfficiency(deltaTime);
            this._timeLeft -= (deltaTime * efficiency);
            this.AuxiliaryBuilding.BeingOperated(this._timeLeft, this._duration);
            return (this._timeLeft <= 0f);
        }
    }
}
