/*
 * Two saveable commands tied to an AuxiliaryBuilding. A walking command only stores the Task,
 * BuildingSlot and AuxiliaryBuilding. A timed command first reports its remaining and total time
 * to AuxiliaryBuilding through BeingOperated each tick. It then drains its countdown by deltaTime
 * scaled by the factor from BuildingSlot.Building.SpendWorkEfficiency, and returns true once the
 * countdown reaches zero.
 */
using JetBrains.Annotations;
using MicroTown;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class GoToTillTileUnderAuxiliaryBuildingCommand : CommandWithPathfinding, ICommandForTask,
        ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => "Going to till farmland";
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }
        [Save]
        public Building AuxiliaryBuilding { get; private set; }

        public GoToTillTileUnderAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Building auxiliaryBuilding)
            : base(newCommand: true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            AuxiliaryBuilding = auxiliaryBuilding;
        }

        [LoadConstructor]
        private GoToTillTileUnderAuxiliaryBuildingCommand() : base(true)
        {
        }
    }

    [Saveable]
    public class TillTileUnderAuxiliaryBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithAuxiliaryBuilding
    {
        /// <summary>
        /// Full length of the job. It is never changed after construction, so BeingOperated always
        /// receives the total next to the time left.
        /// </summary>
        [Save]
        private float _duration;

        [Save]
        private float _timeLeft;

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Digging";
        public override string DescriptionString => "Tilling farmland";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Building AuxiliaryBuilding { get; private set; }

        public TillTileUnderAuxiliaryBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Building auxiliaryBuilding,
            float timeLeft)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            AuxiliaryBuilding = auxiliaryBuilding;
            _duration = timeLeft;
            _timeLeft = timeLeft;
        }

        [LoadConstructor]
        private TillTileUnderAuxiliaryBuildingCommand()
        {
        }

        public bool Perform(float deltaTime)
        {
            // Progress is reported before the countdown moves, so AuxiliaryBuilding sees the
            // previous tick's value. With duration 4, the first call passes (4, 4), and the call
            // that finishes the job never reports its final value.
            AuxiliaryBuilding.BeingOperated(_timeLeft, _duration);

            var spentStamina = BuildingSlot.Building.SpendWorkEfficiency(deltaTime);
            _timeLeft -= deltaTime * spentStamina;
            return _timeLeft <= 0;
        }
    }
}
