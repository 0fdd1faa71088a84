/*
 * Holds a Carrier's plan to bring one construction item of type DesiredItem to a Building before
 * any concrete item is picked. When an item is found, PrepareActualTask turns the plan into a
 * DeliverConstructionItemToBuildingTask for that item. Meanwhile the plan reports DesiredItem as
 * an input that the building needs for processing. Its location is the building's coordinate.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class PlanToDeliverConstructionItemToBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, IPlannedDeliveryToBuildingTask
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

		public bool NeededForProcessing => true;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Carrier;

		public BuildingDefinition Owner => Building.BuildingDefinition;

		/// <summary>
		/// Exposes the same building definition through the interface, typed there as
		/// EntityDefinition.
		/// </summary>
		EntityDefinition IPlannedDeliveryTask.Owner => Owner;

		public PlanToDeliverConstructionItemToBuildingTask([NotNull] Building building, [NotNull] ItemDefinition desiredItem)
		{
			this.Building = building;
			DesiredItem = desiredItem;
		}

		[LoadConstructor]
		private PlanToDeliverConstructionItemToBuildingTask()
		{
		}

		/// <summary>
		/// Creates a new task each call, bound to the plan's building and the given item; the plan
		/// itself is not changed.
		/// </summary>
		public Task PrepareActualTask(Item item)
		{
			return new DeliverConstructionItemToBuildingTask(Building, item);
		}
	}
}
