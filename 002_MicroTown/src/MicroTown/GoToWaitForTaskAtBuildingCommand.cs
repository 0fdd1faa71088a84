/*
 * A saveable pathfinding command that walks a unit to a building slot to wait for work, with no
 * task yet. Its Delay method gives a short countdown that callers can poll on each tick.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class GoToWaitForTaskAtBuildingCommand : CommandWithPathfinding, ICommandWithBuildingSlot, ITaskWaitingCommand {
        /// <summary>
        /// Starts at half a second and is saved, so a partly elapsed delay is kept.
        /// </summary>
        [Save]
        private float _delay;
        
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.WaitingForWork;
            }
        }
        
        public override string DescriptionString {
            get {
                return "Waiting for work";
            }
        }
        
        protected override BaseWalkAnimation WalkAnimation {
            get {
                return BaseWalkAnimation.Walking;
            }
        }
        
        [Save]
        public BuildingSlot BuildingSlot {
            get;
            private set;
        }
        
        public GoToWaitForTaskAtBuildingCommand([NotNull] BuildingSlot buildingSlot) : 
                base(true) {
            this.BuildingSlot = buildingSlot;
            this._delay = 0.5f;
        }
        
        [LoadConstructor]
        private GoToWaitForTaskAtBuildingCommand() : 
                base(true) {
        }
        
        /// <summary>
        /// Returns true while time remains; starting from 0.5 with ticks of 0.2, it returns true,
        /// true, then false at -0.1.
        /// </summary>
        public bool Delay(float deltaTime) {
            this._delay -= deltaTime;
            return (this._delay > 0f);
        }
    }
}
