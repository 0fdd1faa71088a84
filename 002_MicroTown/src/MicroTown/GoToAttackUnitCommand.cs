/*
 * Pathfinding command that walks a unit toward another unit it is going to attack. It records the
 * target and picks idle and walk animations from the tool the calling unit carries.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary> Unit going to a unit for attacking it</summary>
    [Saveable]
    public class GoToAttackUnitCommand : CommandWithPathfinding, ICommandWithUnit
    {
        [Save] private IdleCommand.Tool _tool;

        #region Public info

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => $"Going to fight [U={Unit.UnitDefinition.designation}]";
        protected override BaseIdleAnimation IdleAnimation => IdleCommand.GetIdlingAnimationForTool(_tool);
        protected override BaseWalkAnimation WalkAnimation => IdleCommand.GetWalkingAnimationForTool(_tool);

        #endregion
        
        [Save] public Unit Unit { get; private set; }
        
        public GoToAttackUnitCommand([NotNull] Unit caller, [NotNull] Unit unit)
            : base(true)
        {
            // The tool is resolved once from the caller and saved, so the animation properties
            // read this stored value rather than querying the caller each time.
            _tool = IdleCommand.GetUnitTool(caller);
            Unit = unit;
        }

        [LoadConstructor]
        private GoToAttackUnitCommand() : base(true) { } // save only
    }
}
