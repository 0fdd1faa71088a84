/*
 * Holds a Carrier's plan to bring one construction item of type DesiredItem to a Road before a
 * concrete item is chosen. PrepareActualTask then yields a DeliverConstructionItemToRoadTask for
 * the picked item. Its location is the road's coordinate. Two tasks that hold the same Road
 * conflict in Task.ConflictsWith.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class PlanToDeliverConstructionItemToRoadTask : Task, ITaskWithRoad, ITaskWithOccupation, ITaskWithPotentialInput, IPlannedDeliveryToRoadTask, ITaskWithProfession
	{
		[Save]
		public Road Road { get; private set; }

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

		/// <summary>
		/// The road's definition is the owner, unlike the building plans, which report a
		/// BuildingDefinition.
		/// </summary>
		public RoadDefinition Owner => Road.RoadDefinition;

		EntityDefinition IPlannedDeliveryTask.Owner => Owner;

		public PlanToDeliverConstructionItemToRoadTask([NotNull] Road road, [NotNull] ItemDefinition desiredItem)
		{
			this.Road = road;
			DesiredItem = desiredItem;
		}

		[LoadConstructor]
		private PlanToDeliverConstructionItemToRoadTask()
		{
		}

		public Task PrepareActualTask(Item item)
		{
			return new DeliverConstructionItemToRoadTask(Road, item);
		}
	}
}
