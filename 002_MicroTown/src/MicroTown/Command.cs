/*
 * Defines the saveable unit commands. Each subclass pairs a Task with the building, road or item
 * it acts on, and reports a work purpose, an animation name and a description string.
 * Construction-side commands move forward through Process, which hands the frame's delta time to
 * the target Building or Road and returns its bool. Item commands split into two kinds. Fetch and
 * carry commands are built on CommandWithPathfinding and use a walking or carrying animation.
 * Pick-up and drop commands are timed, and their Perform counts a saved timer down to zero.
 */
using JetBrains.Annotations;
using QuickSaver;
using UnityEngine;

namespace MicroTown {
  /// <summary>
  /// Root of every command. Subclasses must supply Purpose, AnimationName and DescriptionString.
  /// Links to buildings, roads and items come only from the interfaces a subclass implements, and
  /// UsesBuilding reads those links.
  /// </summary>
  [Saveable]
  public abstract class Command {
    /// <summary>
    /// Work category for the unit. In this file, construction, preparation, deconstruction and
    /// waiting report Constructing, and every item command reports Delivering, including the
    /// storage and supply ones.
    /// </summary>
    public abstract UnitWorkPurpose Purpose { get; }
    /// <summary>
    /// Animation key as a plain string. Several commands share one value; for example, "Digging"
    /// serves road construction, road deconstruction and both preparation commands.
    /// </summary>
    public abstract string AnimationName { get; }
    /// <summary>
    /// Status text built with bracketed tokens such as [B=...], [R=...] or [I=...] that hold a
    /// definition's designation. Reading it dereferences the referenced object, so that object must
    /// already be set.
    /// </summary>
    public abstract string DescriptionString { get; }
    
    /// <summary>
    /// Tests three ways a command can refer to a building, in this order: as its own Building, as
    /// the Building of its BuildingSlot, or as its AuxiliaryBuilding. The first match returns true.
    /// A command implementing none of these interfaces, such as any road command here, always gives
    /// false. Example: a DropItemForStorageAtBuildingCommand for building X passes the first check
    /// for X and fails all three for any other building.
    /// </summary>
    [Pure]
    public bool UsesBuilding(Building building) {
      if (this is ICommandWithBuilding commandWithBuilding && commandWithBuilding.Building == building) return true;
      // This check reads BuildingSlot.Building, so a command implementing ICommandWithBuildingSlot
      // must hold a non-null slot when this runs.
      if (this is ICommandWithBuildingSlot commandWithBuildingSlot && commandWithBuildingSlot.BuildingSlot.Building == building) return true;
      if (this is ICommandWithAuxiliaryBuilding commandWithAuxiliaryBuilding && commandWithAuxiliaryBuilding.AuxiliaryBuilding == building) return true;
      return false;
    }
  }
  
  /// <summary>
  /// Building construction step. The command keeps no timer of its own; each Process call pushes
  /// progress into the Building, and the caller keeps calling until Process returns true.
  /// </summary>
  [Saveable]
  public class ConstructBuildingCommand : Command, ICommandForTask, ICommandWithBuilding {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
    public override string AnimationName => "Constructing";
    public override string DescriptionString => $"Constructing [B={Building.BuildingDefinition.designation}]";

    /// <summary>
    /// Task and Building are both saved, so the command keeps its references across a save. The
    /// public constructor marks both as non-null.
    /// </summary>
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    
    public ConstructBuildingCommand([NotNull] Task task, [NotNull] Building building) {
      Task = task;
      Building = building;
    }

    /// <summary>
    /// Parameterless constructor marked for QuickSaver loading. It assigns nothing, so Task and
    /// Building stay null until saved values are applied, and DescriptionString would throw if read
    /// before that.
    /// </summary>
    [LoadConstructor]
    ConstructBuildingCommand() { }

    [Save] [System.Obsolete] float _duration = 0;

    /// <summary>
    /// Hands deltaTime to Building.AdvanceBuildProgress and returns that bool unchanged. This
    /// command stores no progress itself.
    /// </summary>
    public bool Process(float deltaTime) {
      return Building.AdvanceBuildProgress(deltaTime);
    }
  }
  
  /// <summary>
  /// Road version of building construction. It uses the "Digging" animation and links to its road
  /// through ICommandWithRoadFull, which UsesBuilding does not check.
  /// </summary>
  [Saveable]
  public class ConstructRoadCommand : Command, ICommandForTask, ICommandWithRoadFull {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
    public override string AnimationName => "Digging";
    public override string DescriptionString => $"Constructing [R={Road.RoadDefinition.designation}]";

    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    
    public ConstructRoadCommand([NotNull] Task task, [NotNull] Road road) {
      Task = task;
      Road = road;
    }

    [LoadConstructor]
    ConstructRoadCommand() { }

    [Save] [System.Obsolete] float _duration = 0;

    /// <summary>
    /// Returns Road.AdvanceBuildProgress's result for this frame's deltaTime; the road holds the
    /// progress.
    /// </summary>
    public bool Process(float deltaTime) {
      return Road.AdvanceBuildProgress(deltaTime);
    }
  }
  
  /// <summary>
  /// Shares the Constructing purpose with construction and drives the building through the same
  /// AdvanceBuildProgress call. Only the animation name and the description text differ from
  /// ConstructBuildingCommand.
  /// </summary>
  [Saveable]
  public class DeconstructBuildingCommand : Command, ICommandForTask, ICommandWithBuilding {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
    public override string AnimationName => "Deconstructing";
    public override string DescriptionString => $"Deconstructing [B={Building.BuildingDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    
    public DeconstructBuildingCommand([NotNull] Task task, [NotNull] Building building) {
      Task = task;
      Building = building;
    }

    [LoadConstructor]
    DeconstructBuildingCommand() { }
    
    [Save] [System.Obsolete] float _duration = 0;

    /// <summary>
    /// Same call as ConstructBuildingCommand.Process; the bool is passed straight back to the
    /// caller.
    /// </summary>
    public bool Process(float deltaTime) {
      return Building.AdvanceBuildProgress(deltaTime);
    }
  }
    
  /// <summary>
  /// Road deconstruction. Like DeconstructBuildingCommand, it advances through AdvanceBuildProgress
  /// and uses the "Digging" animation.
  /// </summary>
  [Saveable]
  public class DeconstructRoadCommand : Command, ICommandForTask, ICommandWithRoadFull {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
    public override string AnimationName => "Digging";
    public override string DescriptionString => $"Deconstructing [R={Road.RoadDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    
    public DeconstructRoadCommand([NotNull] Task task, [NotNull] Road road) {
      Task = task;
      Road = road;
    }

    [LoadConstructor]
    DeconstructRoadCommand() { }
    
    [Save] [System.Obsolete] float _duration = 0;

    public bool Process(float deltaTime) {
      return Road.AdvanceBuildProgress(deltaTime);
    }
  }

  /// <summary>
  /// Drives the Building's preparation progress rather than its build progress, through
  /// AdvancePreparationProgress. Its description text matches ConstructBuildingCommand's, so both
  /// read the same to the player.
  /// </summary>
  [Saveable]
  public class PrepareConstructionBuildingCommand : Command, ICommandForTask, ICommandWithBuilding {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
    public override string AnimationName => "Digging";
    public override string DescriptionString => $"Constructing [B={Building.BuildingDefinition.designation}]";

    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    
    public PrepareConstructionBuildingCommand([NotNull] Task task, [NotNull] Building building) {
      Task = task;
      Building = building;
    }

    [LoadConstructor]
    PrepareConstructionBuildingCommand() { }

    /// <summary>
    /// Returns the Building's answer for this step. The command holds no timer, so this class has
    /// nothing time-related to save.
    /// </summary>
    public bool Process(float deltaTime) {
      return Building.AdvancePreparationProgress(deltaTime);
    }
  }
    
  /// <summary>
  /// Road version of construction preparation, advancing through Road.AdvancePreparationProgress
  /// with the "Digging" animation.
  /// </summary>
  [Saveable]
  public class PrepareConstructionRoadCommand : Command, ICommandForTask, ICommandWithRoadFull {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
    public override string AnimationName => "Digging";
    public override string DescriptionString => $"Constructing [B={Road.RoadDefinition.designation}]";

    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    
    public PrepareConstructionRoadCommand([NotNull] Task task, [NotNull] Road road) {
      Task = task;
      Road = road;
    }

    [LoadConstructor]
    PrepareConstructionRoadCommand() { }

    /// <summary>
    /// Hands deltaTime to the road and returns its bool unchanged.
    /// </summary>
    public bool Process(float deltaTime) {
      return Road.AdvancePreparationProgress(deltaTime);
    }
  }

  /// <summary>
  /// Holds a task and a road with the "Idling" animation and a fixed description. It has no Process
  /// or Perform method, so it advances nothing itself; ending the wait is up to whatever holds the
  /// command.
  /// </summary>
  [Saveable]
  public class WaitToConstructRoadCommand : Command, ICommandForTask, ICommandWithRoadFull {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
    public override string AnimationName => "Idling";
    public override string DescriptionString => "Waiting to construct";
    
    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    
    public WaitToConstructRoadCommand([NotNull] Task task, [NotNull] Road road) {
      Task = task;
      Road = road;
    }

    [LoadConstructor]
    WaitToConstructRoadCommand() { }
  }

  /// <summary>
  /// Pathfinding command with the Carrying walk animation. AnimationName is not overridden here, so
  /// it comes from CommandWithPathfinding. Both constructors pass true to the base, so a loaded
  /// instance and a new one share the same base setup.
  /// </summary>
  [Saveable]
  public class CarryItemForConstructingAtBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Carrying;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }
    
    public CarryItemForConstructingAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    CarryItemForConstructingAtBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Same shape as the building carry command, but linked through ICommandWithRoadPassing, which
  /// UsesBuilding never matches.
  /// </summary>
  [Saveable]
  public class CarryItemForConstructingAtRoadCommand : CommandWithPathfinding, ICommandForTask, ICommandWithRoadPassing, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Carrying;
    
    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    [Save] public Item Item { get; private set; }
    
    public CarryItemForConstructingAtRoadCommand([NotNull] Task task, [NotNull] Road road, [NotNull] Item item) : base(true) {
      Task = task;
      Road = road;
      Item = item;
    }

    [LoadConstructor]
    CarryItemForConstructingAtRoadCommand() : base(true) { }
  }

  /// <summary>
  /// Carry leg for a delivery to a building, using the carrying animation. Apart from its class it
  /// is identical to the constructing variant.
  /// </summary>
  [Saveable]
  public class CarryItemForDeliveryToBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Carrying;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }
    
    public CarryItemForDeliveryToBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    CarryItemForDeliveryToBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Carry leg for storage. This and DropItemForStorageAtBuildingCommand are the only storage
  /// commands whose description says "Storing"; the fetch variant says "Delivering".
  /// </summary>
  [Saveable]
  public class CarryItemForStorageAtBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Storing [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Carrying;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }
    
    public CarryItemForStorageAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    CarryItemForStorageAtBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Carry leg for supplying a building. Its fields and base setup match the other carry commands.
  /// </summary>
  [Saveable]
  public class CarryItemForSupplyAtBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Carrying;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }
    
    public CarryItemForSupplyAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    CarryItemForSupplyAtBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Timed drop. The constructor seeds _duration and _timeLeft with the same value, and Perform
  /// counts down only _timeLeft.
  /// </summary>
  [Saveable]
  public class DropItemForConstructingAtBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string AnimationName => "Dropping";
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public DropItemForConstructingAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration) {
      Task = task;
      Building = building;
      Item = item;
      _duration = _timeLeft = duration;
    }

    [LoadConstructor] 
    DropItemForConstructingAtBuildingCommand() {}
    
    /// <summary>
    /// _duration keeps the starting length and _timeLeft the remainder. Both are saved with the
    /// command.
    /// </summary>
    [Save] float _duration;
    [Save] float _timeLeft;
    
    /// <summary>
    /// Subtracts the frame's deltaTime and reports completion once the remainder is zero or below.
    /// Example: a duration of 1.0 with steps of 0.4 gives 0.6 (false), then 0.2 (false), then -0.2
    /// (true). A duration of zero or less finishes on the first call. Later calls keep lowering the
    /// value and keep returning true.
    /// </summary>
    public bool Perform(float deltaTime)
    {
      _timeLeft -= deltaTime;
      return _timeLeft <= 0;
    }
  }

  /// <summary>
  /// Road version of the timed constructing drop, linked through ICommandWithRoadPassing like the
  /// other road item commands.
  /// </summary>
  [Saveable]
  public class DropItemForConstructingAtRoadCommand : Command, ICommandForTask, ICommandWithRoadPassing, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string AnimationName => "Dropping";
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    [Save] public Item Item { get; private set; }

    public DropItemForConstructingAtRoadCommand([NotNull] Task task, [NotNull] Road road, [NotNull] Item item, float duration) {
      Task = task;
      Road = road;
      Item = item;
      _duration = _timeLeft = duration;
    }

    [LoadConstructor] 
    DropItemForConstructingAtRoadCommand() {}
    
    [Save] float _duration;
    [Save] float _timeLeft;
    
    /// <summary>
    /// Same countdown as the building drop: returns true once _timeLeft falls to zero or below.
    /// </summary>
    public bool Perform(float deltaTime)
    {
      _timeLeft -= deltaTime;
      return _timeLeft <= 0;
    }
  }

  /// <summary>
  /// Timed drop that ends a delivery to a building. Its timer fields and Perform match the
  /// constructing drop.
  /// </summary>
  [Saveable]
  public class DropItemForDeliveryToBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string AnimationName => "Dropping";
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public DropItemForDeliveryToBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration) {
      Task = task;
      Building = building;
      Item = item;
      _duration = _timeLeft = duration;
    }

    [LoadConstructor] 
    DropItemForDeliveryToBuildingCommand() {}
    
    [Save] float _duration;
    [Save] float _timeLeft;
    
    public bool Perform(float deltaTime)
    {
      _timeLeft -= deltaTime;
      return _timeLeft <= 0;
    }
  }

  /// <summary>
  /// Timed drop for storage. Its description uses "Storing", matching
  /// CarryItemForStorageAtBuildingCommand.
  /// </summary>
  [Saveable]
  public class DropItemForStorageAtBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string AnimationName => "Dropping";
    public override string DescriptionString => $"Storing [I={Item.ItemDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public DropItemForStorageAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration) {
      Task = task;
      Building = building;
      Item = item;
      _duration = _timeLeft = duration;
    }

    [LoadConstructor] 
    DropItemForStorageAtBuildingCommand() {}
    
    [Save] float _duration;
    [Save] float _timeLeft;
    
    public bool Perform(float deltaTime)
    {
      _timeLeft -= deltaTime;
      return _timeLeft <= 0;
    }
  }

  /// <summary>
  /// Unlike the other drop commands, it keeps no _duration, only the remaining time, so the
  /// original length cannot be read back from the command.
  /// </summary>
  [Saveable]
  public class DropItemForSupplyAtBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string AnimationName => "Dropping";
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public DropItemForSupplyAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration)  {
      Task = task;
      Building = building;
      Item = item;
      _timeLeft = duration;
    }

    [LoadConstructor] 
    DropItemForSupplyAtBuildingCommand() {}
    
    [Save] float _timeLeft;
    
    /// <summary>
    /// Decrements _timeLeft by deltaTime and returns true at zero or below. For example, a duration
    /// of 0.3 with a 0.5 step finishes at once, leaving -0.2.
    /// </summary>
    public bool Perform(float deltaTime)
    {
      _timeLeft -= deltaTime;
      return _timeLeft <= 0;
    }
  }

  /// <summary>
  /// Pathfinding leg with the plain Walking animation. Otherwise it is shaped like
  /// CarryItemForConstructingAtBuildingCommand, holding the same task, building and item fields.
  /// </summary>
  [Saveable]
  public class FetchItemForConstructingAtBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public FetchItemForConstructingAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    FetchItemForConstructingAtBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Walking leg for road construction, linked through ICommandWithRoadPassing, so UsesBuilding
  /// returns false for it.
  /// </summary>
  [Saveable]
  public class FetchItemForConstructingAtRoadCommand : CommandWithPathfinding, ICommandForTask, ICommandWithRoadPassing, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;
    
    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    [Save] public Item Item { get; private set; }

    public FetchItemForConstructingAtRoadCommand([NotNull] Task task, [NotNull] Road road, [NotNull] Item item) : base(true) {
      Task = task;
      Road = road;
      Item = item;
    }

    [LoadConstructor]
    FetchItemForConstructingAtRoadCommand() : base(true) { }
  }

  /// <summary>
  /// Walking leg toward an item for a delivery to a building, using the Walking animation.
  /// </summary>
  [Saveable]
  public class FetchItemForDeliveryToBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public FetchItemForDeliveryToBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    FetchItemForDeliveryToBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Walking leg for storage. Its description reads "Delivering", unlike the carry and drop storage
  /// commands.
  /// </summary>
  [Saveable]
  public class FetchItemForStorageAtBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public FetchItemForStorageAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    FetchItemForStorageAtBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Walking leg for supplying a building. It passes true to CommandWithPathfinding like the other
  /// fetch commands.
  /// </summary>
  [Saveable]
  public class FetchItemForSupplyAtBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public FetchItemForSupplyAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item) : base(true) {
      Task = task;
      Building = building;
      Item = item;
    }

    [LoadConstructor]
    FetchItemForSupplyAtBuildingCommand() : base(true) { }
  }

  /// <summary>
  /// Timed pick-up with the "Picking" animation. Like DropItemForSupplyAtBuildingCommand, it saves
  /// only _timeLeft.
  /// </summary>
  [Saveable]
  public class PickUpItemForConstructingAtBuildingCommand : Command, ICommandForTask, ICommandWithBuilding, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string AnimationName => "Picking";
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Building Building { get; private set; }
    [Save] public Item Item { get; private set; }

    public PickUpItemForConstructingAtBuildingCommand([NotNull] Task task, [NotNull] Building building, [NotNull] Item item, float duration) {
      Task = task;
      Building = building;
      Item = item;
      _timeLeft = duration;
    }

    [LoadConstructor]
    PickUpItemForConstructingAtBuildingCommand() { }
    
    [Save] float _timeLeft;
    
    /// <summary>
    /// Counts _timeLeft down by deltaTime and returns true once it is at or below zero. For
    /// example, a duration of 0.5 with a 0.5 step finishes on the first call.
    /// </summary>
    public bool Perform(float deltaTime)
    {
      _timeLeft -= deltaTime;
      return _timeLeft <= 0;
    }
  }
  
  /// <summary>
  /// Road version of the timed pick-up, linked through ICommandWithRoadPassing.
  /// </summary>
  [Saveable]
  public class PickUpItemForConstructingAtRoadCommand : Command, ICommandForTask, ICommandWithRoadPassing, ICommandWithItem {
    public override UnitWorkPurpose Purpose => UnitWorkPurpose.Delivering;
    public override string AnimationName => "Picking";
    public override string DescriptionString => $"Delivering [I={Item.ItemDefinition.designation}]";
    
    [Save] public Task Task { get; private set; }
    [Save] public Road Road { get; private set; }
    [Save] public Item Item { get; private set; }

    public PickUpItemForConstructingAtRoadCommand([NotNull] Task task, [NotNull] Road road, [NotNull] Item item, float duration) {
      Task = task;
      Road = road;
      Item = item;
      _timeLeft = duration;
    }

    [LoadConstructor]
    PickUpItemForConstructingAtRoadCommand() { }
    
    [Save] float _timeLeft;
    
    /// <summary>
    /// Same countdown as the building pick-up. A negative remainder is left in _timeLeft and not
    /// clamped.
    /// </summary>
    public bool Perform(float deltaTime)
    {
      _timeLeft -= deltaTime;
      return _timeLeft <= 0;
    }
  }
}
