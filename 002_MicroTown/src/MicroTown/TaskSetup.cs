/*
 * Represents an employer's task state as one of three saveable variants. ActiveTaskSetup pairs a
 * Task with the Unit carrying it out. QueuedTaskSetup holds a Task with no unit yet. NoTaskSetup
 * means there is no task.
 */
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public abstract class EmployerTaskSetup
	{
		protected EmployerTaskSetup()
		{
		}
	}

	[Saveable]
	public class ActiveTaskSetup : EmployerTaskSetup
	{
		[Save]
		public Task Task { get; private set; }

		[Save]
		public Unit Unit { get; private set; }

		/// <summary>
		/// Both values are stored as given; no null checks are made.
		/// </summary>
		public ActiveTaskSetup(Task task, Unit unit)
		{
			this.Task = task;
			this.Unit = unit;
		}

		[LoadConstructor]
		private ActiveTaskSetup()
		{}
	}
	
	[Saveable]
	public class QueuedTaskSetup : EmployerTaskSetup
	{
		[Save]
		public Task Task { get; private set; }

		public QueuedTaskSetup(Task task)
		{
			this.Task = task;
		}

		[LoadConstructor]
		private QueuedTaskSetup()
		{}
	}

	[Saveable]
	public class NoTaskSetup : EmployerTaskSetup
	{
		public NoTaskSetup()
		{
		}
	}
}
