/*
 * Holds a Carrier's plan to deliver an input item of type DesiredItem to a Building, before a
 * specific item is chosen. It reports that item as a produced input needed for processing.
 * PrepareActualTask converts the plan into a DeliverInputItemToBuildingTask once a concrete Item
 * is available. Its location resolves to the building's coordinate.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class PlanToDeliverInputItemToBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, IPlannedDeliveryToBuildingTask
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
		/// True here, as for the construction and supply plans. The storage plan reports false.
		/// </summary>
		public bool NeededForProcessing => true;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Carrier;

		public BuildingDefinition Owner => Building.BuildingDefinition;

		EntityDefinition IPlannedDeliveryTask.Owner => Owner;

		public PlanToDeliverInputItemToBuildingTask([NotNull] Building building, [NotNull] ItemDefinition desiredItem)
		{
			this.Building = building;
			DesiredItem = desiredItem;
		}
		
		[LoadConstructor]
		private PlanToDeliverInputItemToBuildingTask()
		{
		}

		/// <summary>
		/// Builds a fresh delivery task for the given item and the same building; the plan is left
		/// as it was.
		/// </summary>
		public Task PrepareActualTask(Item item)
		{
			return new DeliverInputItemToBuildingTask(Building, item);
		}
	}
}
