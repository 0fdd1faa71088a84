/*
 * Immutable bundle of settings for starting a new world: size, tech unlocking, prebuilding, the
 * objective and the amount of tutorial. The values are set only by the constructor.
 */
namespace MicroTown
{
	public class WorldStartOptions
	{
		public int Size { get; }
		public bool UnlockTechs { get; }
		public bool Prebuild { get; }
		public ObjectiveDefinition.Designation ObjectiveDesignation { get; }
		public TutorialAmount TutorialAmount { get; }

		public WorldStartOptions(int size, bool unlockTechs, bool prebuild, ObjectiveDefinition.Designation objectiveDesignation, TutorialAmount tutorialAmount)
		{
			Size = size;
			UnlockTechs = unlockTechs;
			Prebuild = prebuild;
			ObjectiveDesignation = objectiveDesignation;
			this.TutorialAmount = tutorialAmount;
		}
	}
}
