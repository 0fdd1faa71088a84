/*
 * Saveable command that keeps a unit in a melee attack on a target unit for a fixed time. Each
 * Perform call subtracts the elapsed time and reports completion once the countdown reaches zero.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class AttackUnitCommand : Command, ICommandWithUnit
    {
        [Save] private float _timeLeft;

        #region Public info

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Attacking with Melee";
        public override string DescriptionString => $"Fighting [U={Unit.UnitDefinition.designation}]";

        #endregion
        
        [Save] public Unit Unit { get; private set; }

        public AttackUnitCommand([NotNull] Unit unit, float duration)
        {
            _timeLeft = duration;
            Unit = unit;
        }

        [LoadConstructor]
        private AttackUnitCommand() { } // save only

        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            
            // The timer may overshoot. With 0.5 left and a 0.75 step it becomes -0.25, and the
            // command reports done.
            return _timeLeft <= 0;
        }
    }
}
