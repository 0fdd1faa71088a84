/*
 * Describes a Generic ranged practice job from a building slot at an auxiliary building, holding a
 * specific Item for WorkDuration and producing nothing. Because ITaskWithItem takes priority in
 * Task.GetLocationCoord, the location is the item's coordinate. The task conflicts with any task
 * that shares its Item or its auxiliary building.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class PracticeRangedAtAuxiliaryTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithAuxiliaryBuilding, ITaskWithItem
	{
		[Save]
		public BuildingSlot BuildingSlot { get; private set; }
		
		[Save]
		public Building AuxiliaryBuilding { get; private set; }

		[Save]
		public Item Item { get; private set; }

		/// <summary>
		/// Taken from the item at construction time, so it survives ItemRemoved setting Item to
		/// null.
		/// </summary>
		[SaveExternal]
		public ItemDefinition ItemDefinition { get; private set; }

		[Save]
		public float WorkDuration { get; private set; }

		public bool ProducesOutputItem => false;

		public ItemDefinition ProducedOutputItem => null;

		public bool ProducesInputItem => false;

		public ItemDefinition ProducedInputItem => null;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Generic;

		public override string DescriptionString => "Practice";

		public PracticeRangedAtAuxiliaryTask([NotNull] BuildingSlot building, [NotNull] Building auxiliaryBuilding, [NotNull] Item item, float workDuration)
		{
			BuildingSlot = building;
			WorkDuration = workDuration;
			AuxiliaryBuilding = auxiliaryBuilding;
			Item = item;
			ItemDefinition = Item.ItemDefinition;
		}
		
		[LoadConstructor]
		private PracticeRangedAtAuxiliaryTask()
		{
		}

		/// <summary>
		/// Clears Item only. ItemDefinition, the slot and the auxiliary building remain as they
		/// were.
		/// </summary>
		public void ItemRemoved()
		{
			Item = null;
		}
	}
}
