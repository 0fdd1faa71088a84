/*
 * A saveable pathfinding command that walks a unit to a coordinate with no task attached. Its
 * purpose and description are both idling, and it uses the plain walk and idle animations.
 */
namespace MicroTown {
    using QuickSaver;
    using QuickCoord;
    
    [Saveable]
    public class GoToCommand : CommandWithPathfinding {
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Idling;
            }
        }
        
        public override string DescriptionString {
            get {
                return "Idling";
            }
        }
        
        protected override BaseWalkAnimation WalkAnimation {
            get {
                return BaseWalkAnimation.Walking;
            }
        }
        
        /// <summary>
        /// The destination; the command holds no building or task, only this point.
        /// </summary>
        [Save]
        public Coord Coord {
            get;
            private set;
        }
        
        public GoToCommand(Coord coord) : 
                base(true) {
            this.Coord = coord;
        }
        
        [LoadConstructor]
        private GoToCommand() : 
                base(true) {
        }
    }
}
