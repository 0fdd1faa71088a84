/*
 * Describes a Worker job from a building slot that tills at an auxiliary building over
 * WorkDuration, with no item in or out. The location is the auxiliary building's coordinate. Any
 * other task holding the same auxiliary building conflicts with it.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class TillTileTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithAuxiliaryBuilding
	{
		[Save]
		public BuildingSlot BuildingSlot { get; private set; }
		
		[Save]
		public Building AuxiliaryBuilding { get; private set; }
		
		[Save]
		public float WorkDuration { get; private set; }
		
		public bool ProducesOutputItem => false;

		public ItemDefinition ProducedOutputItem => null;

		public bool ProducesInputItem => false;

		public ItemDefinition ProducedInputItem => null;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Worker;

		public override string DescriptionString => "Till farmland";

		/// <summary>
		/// UsesBuilding matches both the slot's building and this auxiliary building.
		/// </summary>
		public TillTileTask([NotNull] BuildingSlot building, [NotNull] Building auxiliaryBuilding, float workDuration)
		{
			BuildingSlot = building;
			WorkDuration = workDuration;
			AuxiliaryBuilding = auxiliaryBuilding;
		}
		
		[LoadConstructor]
		private TillTileTask()
		{
		}
	}
}
