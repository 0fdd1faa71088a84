/*
 * Stateless idle command with the Idling purpose and animation, marking a unit as waiting for a
 * task.
 */
using JetBrains.Annotations;
using MicroTown;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class WaitForTaskCommand : Command, IIdlingCommand, ITaskWaitingCommand
	{
		public override UnitWorkPurpose Purpose => UnitWorkPurpose.Idling;
		public override string AnimationName => "Idling";
		public override string DescriptionString => "Idling";
	}
}
