/*
 * Describes a Generic practice job run from a building slot at an auxiliary building, using a
 * specific Item for WorkDuration. No item is produced. Because ITaskWithItem is checked first in
 * Task.GetLocationCoord, the location is the item's coordinate, not the auxiliary building's. The
 * task conflicts with any task that holds the same Item or the same auxiliary building.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class PracticeMeleeAtAuxiliaryTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithAuxiliaryBuilding, ITaskWithItem
	{
		[Save]
		public BuildingSlot BuildingSlot { get; private set; }
		
		[Save]
		public Building AuxiliaryBuilding { get; private set; }
		
		[Save]
		public Item Item { get; private set; }
		
		/// <summary>
		/// Copied from the item in the constructor, so the item's type stays known after
		/// ItemRemoved clears Item.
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
		
		public PracticeMeleeAtAuxiliaryTask([NotNull] BuildingSlot building, [NotNull] Building auxiliaryBuilding, [NotNull] Item item, float workDuration)
		{
			BuildingSlot = building;
			WorkDuration = workDuration;
			AuxiliaryBuilding = auxiliaryBuilding;
			Item = item;
			ItemDefinition = Item.ItemDefinition;
		}
		
		[LoadConstructor]
		private PracticeMeleeAtAuxiliaryTask()
		{
		}

		/// <summary>
		/// Drops the item reference. From then on UsesItem is false for any non-null item, and
		/// ConflictsWith no longer matches on that item.
		/// </summary>
		public void ItemRemoved()
		{
			Item = null;
		}
	}
}
