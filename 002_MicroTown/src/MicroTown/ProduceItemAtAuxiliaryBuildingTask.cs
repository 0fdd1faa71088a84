/*
 * Describes a Worker job from a building slot that makes one ItemDefinition at an auxiliary
 * building over WorkDuration. Delivery decides whether the result counts as the building's output
 * or as its input. The location resolves to the auxiliary building's coordinate, and any other
 * task using that auxiliary building conflicts with this one.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class ProduceItemAtAuxiliaryBuildingTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithAuxiliaryBuilding
	{
		[Save]
		public BuildingSlot BuildingSlot { get; private set; }
		
		[Save]
		public Building AuxiliaryBuilding { get; private set; }
		
		[SaveExternal]
		public ItemDefinition ItemDefinition { get; private set; }
		
		[Save]
		public float WorkDuration { get; private set; }
		
		[Save]
		public BuildingDefinition.ItemDeliveryMethod Delivery { get; private set; }

		/// <summary>
		/// The two output properties and the two input properties all derive from Delivery. With
		/// AsOutput, ProducesOutputItem is true and ProducedOutputItem is ItemDefinition, while the
		/// input pair gives false and null. AsInput gives the reverse. Any other Delivery value
		/// makes both flags false.
		/// </summary>
		public bool ProducesOutputItem => Delivery == BuildingDefinition.ItemDeliveryMethod.AsOutput;

		public ItemDefinition ProducedOutputItem => ProducesOutputItem ? ItemDefinition : null;

		public bool ProducesInputItem => Delivery == BuildingDefinition.ItemDeliveryMethod.AsInput;

		public ItemDefinition ProducedInputItem => ProducesInputItem ? ItemDefinition : null;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Worker;

		/// <summary>
		/// Dereferences AuxiliaryBuilding.BuildingDefinition, so the auxiliary building must be
		/// set.
		/// </summary>
		public override string DescriptionString => "Work at [B=" + AuxiliaryBuilding.BuildingDefinition.designation + "]";

		public ProduceItemAtAuxiliaryBuildingTask([NotNull] BuildingSlot building, [NotNull] Building auxiliaryBuilding, [NotNull] ItemDefinition itemDefinition, float workDuration, BuildingDefinition.ItemDeliveryMethod delivery)
		{
			BuildingSlot = building;
			AuxiliaryBuilding = auxiliaryBuilding;
			this.ItemDefinition = itemDefinition;
			WorkDuration = workDuration;
			Delivery = delivery;
		}
		
		[LoadConstructor]
		private ProduceItemAtAuxiliaryBuildingTask()
		{
		}
	}
}
