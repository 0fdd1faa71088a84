/*
 * Capability interfaces that tasks combine to expose what they touch: a building, slot, road,
 * tile, item, prop or auxiliary building, plus the occupation, profession and possible input or
 * output item involved. ITaskWithBuilding and ITaskWithBuildingSlot bundle output, input,
 * occupation and profession; ITaskWithRoad bundles occupation and input. Each Produces flag pairs
 * with the item definition it names.
 */
using JetBrains.Annotations;

namespace MicroTown
{
    public interface ITaskWithAuxiliaryBuilding
    {
        [NotNull]
        Building AuxiliaryBuilding { get; }
    }

    public interface ITaskWithBuilding : ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession
    {
        [NotNull]
        Building Building { get; }
    }

    public interface ITaskWithBuildingSlot : ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession
    {
        [NotNull]
        BuildingSlot BuildingSlot { get; }
    }

    /// <summary>
    /// Item may be null, unlike most references here; ItemRemoved, and PropRemoved below, are the
    /// matching hooks for losing it.
    /// </summary>
    public interface ITaskWithItem
    {
        [CanBeNull]
        Item Item { get; }

        void ItemRemoved();
    }

    public interface ITaskWithOccupation
    {
        UnitOccupation RequiredOccupation { get; }
    }

    public interface ITaskWithPotentialInput
    {
        bool ProducesInputItem { get; }

        ItemDefinition ProducedInputItem { get; }
    }

    public interface ITaskWithPotentialOutput
    {
        bool ProducesOutputItem { get; }

        ItemDefinition ProducedOutputItem { get; }
    }

    public interface ITaskWithProfession
    {
        UnitProfession TaskProfession { get; }
    }

    public interface ITaskWithProp
    {
        [CanBeNull]
        Prop Prop { get; }

        void PropRemoved();
    }

    public interface ITaskWithRoad : ITaskWithOccupation, ITaskWithPotentialInput
    {
        [NotNull]
        Road Road { get; }
    }

    public interface ITaskWithTile
    {
        [NotNull]
        Tile Tile { get; }
    }

    /// <summary>
    /// Marks a task whose item, still on the ground, may be given up (the task aborted) by its unit.
    /// </summary>
    public interface ITaskWithPotentiallyRelinquishableItem
    {
    }
}
