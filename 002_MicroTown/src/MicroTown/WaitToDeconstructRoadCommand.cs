/*
 * Command for a unit idling until it can deconstruct a road, saving the task and road, still
 * counted under the Constructing purpose.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class WaitToDeconstructRoadCommand : Command, ICommandForTask, ICommandWithRoadFull
	{
		public override UnitWorkPurpose Purpose => UnitWorkPurpose.Constructing;
		public override string AnimationName => "Idling";
		public override string DescriptionString => "Waiting to deconstruct";
		[Save] public Task Task { get; private set; }
		[Save] public Road Road { get; private set; }

		public WaitToDeconstructRoadCommand([NotNull] Task task, [NotNull] Road road)
		{
			Task = task;
			Road = road;
		}

		/// <summary>
		/// Used when loading; Task and Road come from save data.
		/// </summary>
		[LoadConstructor]
		WaitToDeconstructRoadCommand()
		{
		}
	}
}
