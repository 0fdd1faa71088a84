/*
 * Defines saveable commands that a unit carries out for a Task. Each command holds the Task plus
 * the building, building slot, road or item it targets, in properties marked [Save]. Commands
 * derived from CommandWithPathfinding add only a walk animation, a description and these targets,
 * and keep no timer here. Commands derived from Command keep a saved countdown that Perform drains
 * by the frame time, reporting done once it reaches zero. Every class pairs a public constructor
 * taking the targets with a private parameterless [LoadConstructor]. The properties have private
 * setters, so other classes cannot reassign them after construction.
 */
using JetBrains.Annotations;
using MicroTown;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class DropAcquiredItemAtBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithItem
    {
        /// <summary>
        /// Seconds of the action still to run. It is set once from the constructor's duration and
        /// only lowered by Perform, and it is marked [Save] so it is kept with the command's other
        /// state.
        /// </summary>
        [Save]
        private float _timeLeft;
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Dropping";
        /// <summary>
        /// Built on every read from Item's definition, so Item must already be set. On an instance
        /// made by the load constructor, Item stays null until something assigns it.
        /// </summary>
        public override string DescriptionString => "Delivering [I=" + Item.ItemDefinition.designation + "]";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Item Item { get; private set; }

        /// <summary>
        /// Stored with the command and exposed read-only. Its value does not change the countdown
        /// in Perform.
        /// </summary>
        [Save]
        public BuildingDefinition.ItemDeliveryMethod Delivery { get; private set; }

        public DropAcquiredItemAtBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Item item,
            float duration, BuildingDefinition.ItemDeliveryMethod delivery)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Item = item;
            Delivery = delivery;
            // The countdown starts at the full duration, so a duration of zero or less makes the
            // first Perform call report completion.
            _timeLeft = duration;
        }

        /// <summary>
        /// Parameterless constructor marked for loading. It assigns nothing, so every saved member
        /// keeps its default until restored.
        /// </summary>
        [LoadConstructor]
        private DropAcquiredItemAtBuildingCommand()
        {
        }

        /// <summary>
        /// Takes the elapsed seconds and returns true once the action is finished. Example: with
        /// duration 1.0 and ticks of 0.4, the timer goes to 0.6, 0.2, then -0.2, so the third call
        /// returns true. The overshoot is neither clamped nor carried, so later calls keep
        /// returning true.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            return _timeLeft <= 0;
        }
    }

    /// <summary>
    /// Same flat countdown as the delivery command above, but with no delivery method. Perform
    /// never touches the building or the item.
    /// </summary>
    [Saveable]
    public class DropItemForProcessingAtBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithItem
    {
        [Save]
        private float _timeLeft;
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Dropping";
        public override string DescriptionString => "Delivering [I=" + Item.ItemDefinition.designation + "]";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Item Item { get; private set; }

        public DropItemForProcessingAtBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Item item,
            float duration)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Item = item;
            _timeLeft = duration;
        }

        [LoadConstructor]
        private DropItemForProcessingAtBuildingCommand()
        {
        }

        /// <summary>
        /// Returns true on the tick where the summed deltaTime reaches the duration. For duration
        /// 0.5 and deltaTime 0.5, that is the first call.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            return _timeLeft <= 0;
        }
    }

    /// <summary>
    /// Has no timer or Perform of its own. Its progress comes from the CommandWithPathfinding base,
    /// and this class only supplies the walk animation, the description and the saved targets.
    /// </summary>
    [Saveable]
    public class FetchItemFromInputCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithItem
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => "Picking up [I=" + Item.ItemDefinition.designation + "]";
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Item Item { get; private set; }

        public FetchItemFromInputCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Item item)
            : base(newCommand: true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Item = item;
        }

        /// <summary>
        /// Passes the same true to the base as the public constructor does, so a loaded command
        /// gets the same base setup as a new one.
        /// </summary>
        [LoadConstructor]
        private FetchItemFromInputCommand() : base(true)
        {
        }
    }

    [Saveable]
    public class GoToBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        /// <summary>
        /// Reads the building's definition on each call, so Building must be non-null whenever the
        /// description is asked for.
        /// </summary>
        public override string DescriptionString => "Going to [B=" + Building.BuildingDefinition.designation + "]";
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public Building Building { get; private set; }

        public GoToBuildingCommand([NotNull] Task task, [NotNull] Building building) : base(true)
        {
            Task = task;
            Building = building;
        }

        [LoadConstructor]
        private GoToBuildingCommand() : base(true)
        {
        }
    }

    [Saveable]
    public class GoToBuildingSlotCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;

        /// <summary>
        /// Fixed text that does not read BuildingSlot, so it works even before the slot is set.
        /// </summary>
        public override string DescriptionString => "Going to the building";

        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        public GoToBuildingSlotCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot)
            : base(newCommand: true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
        }

        [LoadConstructor]
        private GoToBuildingSlotCommand() : base(true)
        {
        }
    }


    [Saveable]
    public class GoToRoadCommand : CommandWithPathfinding, ICommandForTask, ICommandWithRoadFull
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => "Going to road";
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public Road Road { get; private set; }

        public GoToRoadCommand([NotNull] Task task, [NotNull] Road road)
            : base(newCommand: true)
        {
            Task = task;
            Road = road;
        }

        [LoadConstructor]
        private GoToRoadCommand() : base(true)
        {
        }
    }

    /// <summary>
    /// Timed counterpart of the fetch command. It plays the "Picking" animation while its saved
    /// countdown runs.
    /// </summary>
    [Saveable]
    public class PickUpItemFromInputCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithItem
    {
        [Save]
        private float _timeLeft;
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Picking";
        public override string DescriptionString => "Picking up [I=" + Item.ItemDefinition.designation + "]";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Item Item { get; private set; }

        public PickUpItemFromInputCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Item item,
            float duration)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Item = item;
            _timeLeft = duration;
        }

        [LoadConstructor]
        private PickUpItemFromInputCommand()
        {
        }

        /// <summary>
        /// Flat countdown, not scaled by any building efficiency. It returns true once the ticks
        /// total the duration.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            return _timeLeft <= 0;
        }
    }
}
