/*
 * A saveable pathfinding command that walks a unit to a coordinate while idling, with animations
 * chosen from the tool the unit held when the command was created. The tool is captured once and
 * saved, so a later change to the unit's occupation does not alter this command's animations.
 */
namespace MicroTown {
    using JetBrains.Annotations;
    using QuickSaver;
    using QuickCoord;
    
    [Saveable]
    public class GoToOnGuardCommand : CommandWithPathfinding {
        [Save]
        private IdleCommand.Tool _tool;
        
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
        
        protected override BaseIdleAnimation IdleAnimation {
            get {
                return IdleCommand.GetIdlingAnimationForTool(this._tool);
            }
        }
        
        protected override BaseWalkAnimation WalkAnimation {
            get {
                return IdleCommand.GetWalkingAnimationForTool(this._tool);
            }
        }
        
        [Save]
        public Coord Coord {
            get;
            private set;
        }
        
        /// <summary>
        /// GetUnitTool throws for any occupation or soldier item it does not handle, so
        /// construction fails for such a unit.
        /// </summary>
        public GoToOnGuardCommand([NotNull] Unit caller, Coord coord) : 
                base(true) {
            this._tool = IdleCommand.GetUnitTool(caller);
            this.Coord = coord;
        }
        
        [LoadConstructor]
        private GoToOnGuardCommand() : 
                base(true) {
        }
    }
}
