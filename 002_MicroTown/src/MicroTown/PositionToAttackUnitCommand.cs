/*
 * Pathfinding command that moves a unit to a chosen spot near a target unit before fighting it. It
 * keeps the target, the spot and the caller's tool, which drives the idle and walk animations.
 */
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    /// <summary> Unit going to a vacant position near a unit that can be used for attacking it</summary>
    [Saveable]
    public class PositionToAttackUnitCommand : CommandWithPathfinding, ICommandWithUnit, ICommandWithSpot
    {
        [Save] private IdleCommand.Tool _tool;
        
        #region Public info
        
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => $"Going to fight [U={Unit.UnitDefinition.designation}]";
        protected override BaseIdleAnimation IdleAnimation => IdleCommand.GetIdlingAnimationForTool(_tool);
        protected override BaseWalkAnimation WalkAnimation => IdleCommand.GetWalkingAnimationForTool(_tool);

        #endregion
        
        [Save] public Unit Unit { get; private set; }
        [Save] public SpotReservations.Spot Spot { get; private set; }

        public PositionToAttackUnitCommand([NotNull] Unit caller, [NotNull] Unit unit, Coord coord)
            : base(true)
        {
            _tool = IdleCommand.GetUnitTool(caller);
            Unit = unit;
            // A new Spot wraps the given coordinate. Spot has no equality override, so
            // SpotReservations.Unreserve removes only this exact instance, and the same Spot
            // object must be used for both Reserve and Unreserve.
            Spot = new SpotReservations.Spot(coord);
        }

        [LoadConstructor]
        private PositionToAttackUnitCommand() : base(true) { } // save only
    }
}
