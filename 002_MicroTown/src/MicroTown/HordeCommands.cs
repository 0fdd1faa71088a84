/*
 * Defines two saveable unit commands tied to a Horde: one walks the unit to it with pathfinding,
 * the other keeps it idling with the horde. Both report the Other work purpose and save only the
 * horde reference.
 */
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class GoToHordeCommand : CommandWithPathfinding
	{
		public override UnitWorkPurpose Purpose => UnitWorkPurpose.Other;
		public override string DescriptionString => "Going to Horde";
		protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;
		[Save] public Horde Horde { get; private set; }

		public GoToHordeCommand(Horde horde) : base(true)
		{
			Horde = horde;
		}

		/// <summary>
		/// Parameterless constructor for loading; Horde is filled from save data.
		/// </summary>
		[LoadConstructor]
		GoToHordeCommand() : base(true)
		{
		}
	}

	[Saveable]
	public class WaitWithHordeCommand : Command, IIdlingCommand
	{
		public override UnitWorkPurpose Purpose => UnitWorkPurpose.Other;
		public override string AnimationName => "Idling";
		public override string DescriptionString => "Waiting with Horde";
		[Save] public Horde Horde { get; private set; }

		public WaitWithHordeCommand(Horde horde)
		{
			Horde = horde;
		}

		[LoadConstructor]
		WaitWithHordeCommand()
		{
		}
	}
}
