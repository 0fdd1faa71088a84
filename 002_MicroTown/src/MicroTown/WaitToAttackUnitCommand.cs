/*
 * Command that keeps a unit in a melee idle stance while it waits to fight a target unit, storing
 * only that target. Unlike AttackUnitCommand, it declares no timer or Perform of its own.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary> Unit stay and fight </summary>
    [Saveable]
    public class WaitToAttackUnitCommand : Command, ICommandWithUnit
    {
        #region Public info

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Idling with Melee";
        public override string DescriptionString => $"Going to fight [U={Unit.UnitDefinition.designation}]";

        #endregion
        
        [Save] public Unit Unit { get; private set; }

        public WaitToAttackUnitCommand([NotNull] Unit unit)
        {
            Unit = unit;
        }

        [LoadConstructor]
        private WaitToAttackUnitCommand() { } // save only
    }
}
