/*
 * Describes a Worker job that makes one ItemDefinition at the slot's own building over
 * WorkDuration, with no auxiliary building. Delivery picks whether the result counts as output or
 * input. The task's location and UsesBuilding both resolve through BuildingSlot.Building.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class ProduceItemTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession
	{
		[Save]
		public BuildingSlot BuildingSlot { get; private set; }
		
		[Save]
		public float WorkDuration { get; private set; }
		
		[SaveExternal]
		public ItemDefinition ItemDefinition { get; private set; }
		
		[Save]
		public BuildingDefinition.ItemDeliveryMethod Delivery { get; private set; }
		
		/// <summary>
		/// Exactly one of ProducesOutputItem and ProducesInputItem is true when Delivery is
		/// AsOutput or AsInput. For example, AsInput makes ProducedInputItem equal ItemDefinition
		/// and ProducedOutputItem null.
		/// </summary>
		public bool ProducesOutputItem => Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput;

		public ItemDefinition ProducedOutputItem => ProducesOutputItem ? ItemDefinition : null;

		public bool ProducesInputItem => Delivery == BuildingDefinition.ItemDeliveryMethod.AsInput;

		public ItemDefinition ProducedInputItem => ProducesInputItem ? ItemDefinition : null;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Worker;

		public override string DescriptionString => "Work at building";

		public ProduceItemTask([NotNull] BuildingSlot building, [NotNull] ItemDefinition itemDefinition, float workDuration, BuildingDefinition.ItemDeliveryMethod delivery)
		{
			BuildingSlot = building;
			ItemDefinition = itemDefinition;
			WorkDuration = workDuration;
			Delivery = delivery;
		}
		
		[LoadConstructor]
		private ProduceItemTask()
		{
		}
	}
}
