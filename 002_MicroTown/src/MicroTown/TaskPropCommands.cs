/*
 * Saveable commands for placing a prop on a Tile at a QuickCoord.Coord on behalf of a building
 * slot, in variants with an Item and without one. Walking variants derive from
 * CommandWithPathfinding and add only a walk animation, a description and saved targets. Timed
 * variants hold a saved _timeLeft that Perform reduces. The two placing commands each ask
 * BuildingSlot.Building.SpendWorkEfficiency for a factor every tick and drain the timer by
 * deltaTime times that factor, so a smaller factor makes placement take longer. PropDefinition is
 * marked [SaveExternal], while every other saved member uses [Save].
 */
using JetBrains.Annotations;
using MicroTown;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class DropPlacePropWithItemLocationCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithItem, ICommandWithTile
    {
        [Save]
        private float _timeLeft;

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Dropping";
        /// <summary>
        /// Reads PropDefinition on each call, so it must be set. The dropping step shares the
        /// wording of the walking steps.
        /// </summary>
        public override string DescriptionString => "Going to plant &" + PropDefinition.designation + "&";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Tile Tile { get; private set; }

        /// <summary>
        /// The only constructor argument without [NotNull]. It is stored alongside Tile as the
        /// exact spot within the prop target.
        /// </summary>
        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        [Save]
        public Item Item { get; private set; }

        /// <summary>
        /// Marked [SaveExternal] instead of [Save], the same in every prop command in this file.
        /// </summary>
        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        public DropPlacePropWithItemLocationCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Tile tile, QuickCoord.Coord coord, [NotNull] Item item, [NotNull] PropDefinition propDefinition,
            float duration)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Tile = tile;
            Coord = coord;
            Item = item;
            PropDefinition = propDefinition;
            _timeLeft = duration;
        }

        [LoadConstructor]
        private DropPlacePropWithItemLocationCommand()
        {
        }

        /// <summary>
        /// Flat countdown like the other drop and pick commands. The building's efficiency does not
        /// affect it.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            return _timeLeft <= 0;
        }
    }

    /// <summary>
    /// Walking step before the pick-up. It carries the same Tile, Coord, Item and PropDefinition
    /// forward so the next command can be built from them.
    /// </summary>
    [Saveable]
    public class FetchItemForPlacingPropCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithTile, ICommandWithItem
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => "Going to plant &" + PropDefinition.designation + "&";
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Tile Tile { get; private set; }

        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        [Save]
        public Item Item { get; private set; }

        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        public FetchItemForPlacingPropCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Tile tile,
            QuickCoord.Coord coord, [NotNull] Item item, [NotNull] PropDefinition propDefinition) : base(true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Tile = tile;
            Coord = coord;
            Item = item;
            PropDefinition = propDefinition;
        }

        [LoadConstructor]
        private FetchItemForPlacingPropCommand() : base(true)
        {
        }
    }

    [Saveable]
    public class GoToPlacePropWithItemLocationCommand : CommandWithPathfinding, ICommandForTask,
        ICommandWithBuildingSlot, ICommandWithItem, ICommandWithTile
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => "Going to plant &" + PropDefinition.designation + "&";
        /// <summary>
        /// The only command in these files whose walk animation is Carrying rather than Walking.
        /// </summary>
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Carrying;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Tile Tile { get; private set; }

        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        [Save]
        public Item Item { get; private set; }

        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        public GoToPlacePropWithItemLocationCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Tile tile,
            QuickCoord.Coord coord, [NotNull] Item item, [NotNull] PropDefinition propDefinition) : base(true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Tile = tile;
            Coord = coord;
            Item = item;
            PropDefinition = propDefinition;
        }

        [LoadConstructor]
        private GoToPlacePropWithItemLocationCommand() : base(true)
        {
        }
    }

    /// <summary>
    /// Same targets as the with-item walking command, minus Item, and it uses the Walking
    /// animation.
    /// </summary>
    [Saveable]
    public class GoToPlacePropWithoutItemLocationCommand : CommandWithPathfinding, ICommandForTask,
        ICommandWithBuildingSlot, ICommandWithTile
    {
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => "Going to plant &" + PropDefinition.designation + "&";
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Tile Tile { get; private set; }

        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        public GoToPlacePropWithoutItemLocationCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Tile tile,
            QuickCoord.Coord coord, [NotNull] PropDefinition propDefinition) : base(true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Tile = tile;
            Coord = coord;
            PropDefinition = propDefinition;
        }

        [LoadConstructor]
        private GoToPlacePropWithoutItemLocationCommand() : base(true)
        {
        }
    }

    /// <summary>
    /// Timed pick-up that holds the full prop target. Its countdown is flat, with no efficiency
    /// scaling.
    /// </summary>
    [Saveable]
    public class PickUpItemForPlacePropWithItemCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithTile, ICommandWithItem
    {
        [Save]
        private float _timeLeft;

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Picking";
        public override string DescriptionString => "Going to plant &" + PropDefinition.designation + "&";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Tile Tile { get; private set; }

        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        [Save]
        public Item Item { get; private set; }

        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        public PickUpItemForPlacePropWithItemCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Tile tile,
            QuickCoord.Coord coord, [NotNull] Item item, [NotNull] PropDefinition propDefinition,
            float duration)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Tile = tile;
            Coord = coord;
            Item = item;
            PropDefinition = propDefinition;
            _timeLeft = duration;
        }

        [LoadConstructor]
        private PickUpItemForPlacePropWithItemCommand()
        {
        }

        /// <summary>
        /// Returns true once the ticks total the duration. The overshoot past zero is discarded.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            _timeLeft -= deltaTime;
            return _timeLeft <= 0;
        }
    }

    /// <summary>
    /// Placing step with an item. Unlike the pick and drop steps, its timer is scaled by the
    /// building's work efficiency.
    /// </summary>
    [Saveable]
    public class PlacePropWithItemForBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithItem,
        ICommandWithTile
    {
        [Save]
        private float _duration;

        [Save]
        private float _timeLeft;
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Planting";
        public override string DescriptionString => "Planting [P=" + PropDefinition.designation + "]";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Tile Tile { get; private set; }

        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        [Save]
        public Item Item { get; private set; }

        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        public PlacePropWithItemForBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Tile tile,
            QuickCoord.Coord coord, [NotNull] Item item, [NotNull] PropDefinition propDefinition, float timeLeft)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Tile = tile;
            Coord = coord;
            Item = item;
            PropDefinition = propDefinition;
            _duration = timeLeft;
            _timeLeft = timeLeft;
        }

        [LoadConstructor]
        private PlacePropWithItemForBuildingCommand()
        {
        }

        /// <summary>
        /// Each tick scales deltaTime by what the slot's building returns from SpendWorkEfficiency.
        /// Example: with timeLeft 3, deltaTime 0.5 and a returned 0.5, each tick cuts the timer by
        /// 0.25, so twelve ticks are needed. A return of 1 gives the plain six ticks, and a return
        /// of 0 leaves the timer unchanged, so the command never reports done while that lasts.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            var spentStamina = BuildingSlot.Building.SpendWorkEfficiency(deltaTime);
            _timeLeft -= deltaTime * spentStamina;
            return _timeLeft <= 0;
        }
    }

    [Saveable]
    public class PlacePropWithoutItemForBuildingCommand : Command, ICommandForTask, ICommandWithBuildingSlot,
        ICommandWithTile
    {
        [Save]
        private float _duration;

        [Save]
        private float _timeLeft;
        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Planting";
        public override string DescriptionString => "Planting [P=" + PropDefinition.designation + "]";

        [Save]
        public Task Task { get; private set; }

        [Save]
        public BuildingSlot BuildingSlot { get; private set; }

        [Save]
        public Tile Tile { get; private set; }

        [Save]
        public QuickCoord.Coord Coord { get; private set; }

        [SaveExternal]
        public PropDefinition PropDefinition { get; private set; }

        public PlacePropWithoutItemForBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot,
            [NotNull] Tile tile,
            QuickCoord.Coord coord, [NotNull] PropDefinition propDefinition, float timeLeft)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Tile = tile;
            Coord = coord;
            PropDefinition = propDefinition;
            _duration = timeLeft;
            _timeLeft = timeLeft;
        }

        [LoadConstructor]
        private PlacePropWithoutItemForBuildingCommand()
        {
        }

        /// <summary>
        /// Same efficiency-scaled countdown as the with-item placing command. BuildingSlot must be
        /// set, because BuildingSlot.Building is read on every tick.
        /// </summary>
        public bool Perform(float deltaTime)
        {
            var spentStamina = BuildingSlot.Building.SpendWorkEfficiency(deltaTime);
            _timeLeft -= deltaTime * spentStamina;
            return _timeLeft <= 0;
        }
    }
}
