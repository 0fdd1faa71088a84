using JetBrains.Annotations;

namespace MicroTown
{
    /// <summary>
    /// Each of these interfaces exposes one target that a command works on.
    /// </summary>
    public interface ICommandForTask
    {
        [NotNull]
        Task Task { get; }
    }

    public interface ICommandWithAuxiliaryBuilding
    {
        [NotNull]
        Building AuxiliaryBuilding { get; }
    }

    public interface ICommandWithBuilding
    {
        [NotNull]
        Building Building { get; }
    }

    public interface ICommandWithBuildingSlot
    {
        [NotNull]
        BuildingSlot BuildingSlot { get; }
    }

    public interface ICommandWithItem
    {
        [NotNull]
        Item Item { get; }
    }

    public interface ICommandWithProp
    {
        [NotNull]
        Prop Prop { get; }
    }

    /// <summary>
    /// Full and Passing share a member name, so a type implementing both needs explicit
    /// implementations.
    /// </summary>
    public interface ICommandWithRoadFull
    {
        [NotNull]
        Road Road { get; }
    }

    public interface ICommandWithRoadPassing
    {
        [NotNull]
        Road Road { get; }
    }

    public interface ICommandWithSpot
    {
        SpotReservations.Spot Spot { get; }
    }

    public interface ICommandWithTile
    {
        [NotNull]
        Tile Tile { get; }
    }

    public interface ICommandWithUnit
    {
        [NotNull]
        Unit Unit { get; }
    }

    /// <summary>
    /// Marks a command in which the unit stands idle (other idle units keep their distance).
    /// </summary>
    public interface IIdlingCommand
    {
    }

    /// <summary>
    /// Marks a command in which the unit waits for a task (it is reported ready to the TaskManager).
    /// </summary>
    public interface ITaskWaitingCommand
    {
    }
}
