/*
 * Holds a Carrier's plan to deliver an item of type DesiredItem to a Building's storage, before a
 * concrete item is picked. PrepareActualTask yields a DeliverStorageItemToBuildingTask for the
 * chosen Item. Its location is the building's coordinate.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class PlanToDeliverStorageItemToBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, IPlannedDeliveryToBuildingTask
	{
		[Save]
		public Building Building { get; private set; }

		[SaveExternal]
		public ItemDefinition DesiredItem { get; private set; }

		public override string DescriptionString => "Deliver [I=" + DesiredItem.designation + "]";

		public bool ProducesOutputItem => false;

		public ItemDefinition ProducedOutputItem => null;

		public bool ProducesInputItem => true;

		public ItemDefinition ProducedInputItem => DesiredItem;

		/// <summary>
		/// This is the only building delivery plan here that reports false. The item is still
		/// reported as a produced input, but it is marked as not needed for processing.
		/// </summary>
		public bool NeededForProcessing => false;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Carrier;

		public BuildingDefinition Owner => Building.BuildingDefinition;

		EntityDefinition IPlannedDeliveryTask.Owner => Owner;

		public PlanToDeliverStorageItemToBuildingTask([NotNull] Building building, [NotNull] ItemDefinition desiredItem)
		{
			this.Building = building;
			DesiredItem = desiredItem;
		}

		[LoadConstructor]
		private PlanToDeliverStorageItemToBuildingTask()
		{
		}

		/// <summary>
		/// Returns a new storage delivery task for the given item, reusing the plan's building.
		/// </summary>
		public Task PrepareActualTask(Item item)
		{
			return new DeliverStorageItemToBuildingTask(Building, item);
		}
	}
}
