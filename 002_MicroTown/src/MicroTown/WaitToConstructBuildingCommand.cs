/*
 * Command for a unit idling until it can construct a building, saving the task and building it
 * belongs to under the Constructing purpose.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class WaitToConstructBuildingCommand : Command, ICommandForTask, ICommandWithBuilding
	{
		public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
		public override string AnimationName => "Idling";
		public override string DescriptionString => "Waiting to construct";
		[Save] public Task Task { get; private set; }
		[Save] public Building Building { get; private set; }

		public WaitToConstructBuildingCommand([NotNull] Task task, [NotNull] Building building)
		{
			Task = task;
			Building = building;
		}

		/// <summary>
		/// Used when loading; Task and Building come from save data.
		/// </summary>
		[LoadConstructor]
		WaitToConstructBuildingCommand()
		{
		}
	}
}
