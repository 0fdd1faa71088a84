/*
 * A delivery planned before an item is picked: DesiredItem names the wanted definition, and
 * PrepareActualTask builds the real Task from a chosen Item. The sub-interfaces narrow Owner to a
 * building or road definition.
 */
using JetBrains.Annotations;

namespace MicroTown
{
    public interface IPlannedDeliveryTask
    {
        [NotNull]
        ItemDefinition DesiredItem { get; }

        bool NeededForProcessing { get; }

        [NotNull]
        EntityDefinition Owner { get; }

        [Pure, NotNull]
        Task PrepareActualTask(Item item);
    }

    public interface IPlannedDeliveryToBuildingTask : IPlannedDeliveryTask
    {
        [NotNull]
        new BuildingDefinition Owner { get; }
    }

    public interface IPlannedDeliveryToRoadTask : IPlannedDeliveryTask
    {
        [NotNull]
        new RoadDefinition Owner { get; }
    }
}
