/*
 * Holds a minimum carrier count and a maximum builder count, copied from setup and saved with the
 * game.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class ProfessionProportions
	{
		[Save] public int minCarriers;
		[Save] public int maxBuilders;

		public ProfessionProportions(ProfessionProportionSetup setup)
		{
			minCarriers = setup.minCarriers;
			maxBuilders = setup.maxBuilders;
		}

		[LoadConstructor]
		ProfessionProportions()
		{
		}
	}
}
