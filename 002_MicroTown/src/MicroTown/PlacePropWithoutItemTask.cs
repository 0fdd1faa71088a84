/*
 * Describes a Worker job that places a prop of PropDefinition on a Tile over WorkDuration, without
 * consuming or producing any item. Because it carries a Tile, Task.GetLocationCoord returns the
 * tile's coordinate before it would fall back to the slot's building. Any two tasks on the same
 * tile conflict.
 */
using JetBrains.Annotations;
using QuickSaver;
using QuickCoord;

namespace MicroTown
{
	[Saveable]
	public class PlacePropWithoutItemTask : Task, ITaskWithBuildingSlot, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession, ITaskWithTile
	{
		
		[Save]
		public BuildingSlot BuildingSlot { get; private set; }
		
		[Save]
		public Coord Coord { get; private set; }
		
		[Save]
		public Tile Tile { get; private set; }
		
		[SaveExternal]
		public PropDefinition PropDefinition { get; private set; }
		
		[Save]
		public float WorkDuration { get; private set; }
		
		public bool ProducesOutputItem => false;
		
		public ItemDefinition ProducedOutputItem => null;
		
		public bool ProducesInputItem => false;
		
		public ItemDefinition ProducedInputItem => null;

		public UnitOccupation RequiredOccupation => UnitOccupation.Worker;

		public UnitProfession TaskProfession => UnitProfession.Worker;

		/// <summary>
		/// Reads PropDefinition.designation, so the definition must be set before a description is
		/// asked for. The designation is wrapped in &amp; markers exactly as written here.
		/// </summary>
		public override string DescriptionString => "Plant &" + PropDefinition.designation + "&";

		/// <summary>
		/// Coord is stored as given and is not derived from tile, so callers must keep the two
		/// consistent.
		/// </summary>
		public PlacePropWithoutItemTask([NotNull] BuildingSlot building, Coord coord, [NotNull] Tile tile, [NotNull] PropDefinition propDefinition, float workDuration)
		{
			Coord = coord;
			Tile = tile;
			PropDefinition = propDefinition;
			WorkDuration = workDuration;
			BuildingSlot = building;
		}
		
		[LoadConstructor]
		private PlacePropWithoutItemTask()
		{
		}
	}
}
