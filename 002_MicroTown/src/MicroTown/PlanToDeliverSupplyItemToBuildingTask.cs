/*
 * Holds a Carrier's plan to deliver a supply item of type DesiredItem to a Building, before any
 * specific item is chosen. It reports DesiredItem as an input needed for processing.
 * PrepareActualTask swaps the plan for a DeliverSupplyItemToBuildingTask bound to the picked Item.
 * Its location is the building's coordinate.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class PlanToDeliverSupplyItemToBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, IPlannedDeliveryToBuildingTask
	{
		[Save]
		public Building Building { get; private set; }
		
		[SaveExternal]
		public ItemDefinition DesiredItem{ get; private set; }

		public override string DescriptionString => "Deliver [I=" + DesiredItem.designation + "]";

		public bool ProducesOutputItem => false;

		public ItemDefinition ProducedOutputItem => null;

		public bool ProducesInputItem => true;

		public ItemDefinition ProducedInputItem => DesiredItem;

		public bool NeededForProcessing => true;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Carrier;

		public BuildingDefinition Owner => Building.BuildingDefinition;

		EntityDefinition IPlannedDeliveryTask.Owner => Owner;

		public PlanToDeliverSupplyItemToBuildingTask([NotNull] Building building, [NotNull] ItemDefinition desiredItem)
		{
			this.Building = building;
			DesiredItem = desiredItem;
		}
		
		[LoadConstructor]
		private PlanToDeliverSupplyItemToBuildingTask()
		{
		}

		/// <summary>
		/// Creates a separate delivery task from this plan's building and the supplied item.
		/// </summary>
		public Task PrepareActualTask(Item item)
		{
			return new DeliverSupplyItemToBuildingTask(Building, item);
		}
	}
}
