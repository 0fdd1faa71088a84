/*
 * Saveable commands tied to an auxiliary building. Each holds the Task, a BuildingSlot and a
 * separate AuxiliaryBuilding reference, and two of them also hold an Item. The walking command
 * derives from CommandWithPathfinding and keeps no timer here. The picking and practice commands
 * count a saved _timeLeft down in Perform and return true once it reaches zero. Each class has a
 * public constructor for new commands and a private parameterless [LoadConstructor].
 */
using JetBrains.Annotations;
using MicroTown;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class FetchWeaponForPracticeAtAuxiliaryCommand : CommandWithPathfinding, ICommandForTask,
        ICommandWithBuildingSlot, ICommandWithAuxiliaryBuilding, ICommandWithItem
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;

        public override string DescriptionString => "Fetching [I=" + Item.ItemDefinition.designation + "]";

        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        /// <summary>
        /// Held in addition to BuildingSlot. The description and later commands refer to this
        /// building rather than to the slot's own one.
        /// </summary>
        [Save]
        public Building AuxiliaryBuilding { get; private set; }

        [Save]
        public Item Item { get; private set; }

        public FetchWeaponForPracticeAtAuxiliaryCommand([NotNull] Task task,
            [NotNull] BuildingSlot buildingSlot,
            [NotNull] Building auxiliaryBuilding,
            [NotNull] Item item) : base(true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Item = item;
            AuxiliaryBuilding = auxiliaryBuilding;
        }

        [LoadConstructor]
        private FetchWeaponForPracticeAtAuxiliaryCommand() : base(true)
        {
        }
    }

    [Saveable]
    public class PickUpWeaponForPracticeAtAuxiliaryCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithAuxiliaryBuilding, ICommandWithItem
    {
        /// <summary>
        /// Remaining seconds of the pick-up. It is saved with the command and lowered only by
        /// Perform.
        /// </summary>
        [Save]
        private float _timeLeft;
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Picking";
        public override string DescriptionString => "Fetching [I=" + Item.ItemDefinition.designation + "]";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Building AuxiliaryBuilding { get; private set; }

        [Save]
        public Item Item { get; private set; }

        public PickUpWeaponForPracticeAtAuxiliaryCommand([NotNull] Task task,
            [NotNull] BuildingSlot buildingSlot,
            [NotNull] Building auxiliaryBuilding,
            [NotNull] Item item,
            float duration)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            AuxiliaryBuilding = auxiliaryBuilding;
            Item = item;
            _timeLeft = duration;
        }

        [LoadConstructor]
        private PickUpWeaponForPracticeAtAuxiliaryCommand()
        {
        }

        /// <summary>
        /// Flat countdown. A duration of 2 finishes after ticks totalling 2 seconds, whatever
        /// building is involved; a duration of zero or less finishes on the first call.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            return _timeLeft <= 0;
        }
    }


    [Saveable]
    public class PracticeAtAuxiliaryCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithAuxiliaryBuilding
    {
        [Save]
        private float _timeLeft;

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        /// <summary>
        /// Asked of AuxiliaryBuilding on every read, so the animation can differ per building, and
        /// AuxiliaryBuilding must be set.
        /// </summary>
        public override string AnimationName => AuxiliaryBuilding.GetUnitOperationAnimation();
        public override string DescriptionString => "Training with [B=" + AuxiliaryBuilding.BuildingDefinition.designation + "]";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Building AuxiliaryBuilding { get; private set; }

        public PracticeAtAuxiliaryCommand([NotNull] Task task,
            [NotNull] BuildingSlot buildingSlot,
            [NotNull] Building auxiliaryBuilding,
            float duration)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            AuxiliaryBuilding = auxiliaryBuilding;
            // The full duration is the only time value kept. No separate total is stored, unlike
            // the tilling command.
            _timeLeft = duration;
        }

        [LoadConstructor]
        private PracticeAtAuxiliaryCommand()
        {
        }

        /// <summary>
        /// Unlike the tilling command, this does not report progress to AuxiliaryBuilding. It only
        /// drains the timer and returns true at zero or below.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            return _timeLeft <= 0;
        }
    }
}
