using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
	/// <summary>
	/// Abstract top-level class. Specify the exact reason by using a sub-class.
	/// </summary>
	public abstract class TaskAbortReason
	{
	}


	/// <summary>
	/// Abort reason given when a building changes what it produces.
	/// </summary>
	public class BuildingProductionChangedTaskAbortReason : TaskAbortReason
	{
		[NotNull] public readonly Building building;

		public BuildingProductionChangedTaskAbortReason([NotNull] Building building)
		{
			this.building = building;
		}
	}

	/// <summary>
	/// Abort reason used when a worker drops its current task for a better queued one.
	/// </summary>
	public class SwappingTaskTaskAbortReason : TaskAbortReason
	{
		public SwappingTaskTaskAbortReason()
		{
		}
	}
}
