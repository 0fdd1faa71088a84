using System;
using System.Collections.Generic;
using System.Linq;
using QuickSaver;

namespace MicroTown
{
	/// <summary>
	/// Responsible for <see cref="AchievementDefinition" /> progress throughout a play through.
	/// </summary>
	[Saveable]
	public class AchievementManager
	{
		/// <summary>
		/// The world is saved with the manager so that a loaded manager can reach buildings and
		/// items without being rebuilt.
		/// </summary>
		[Save]
		private World _owner;

		/// <summary>
		/// Saved so the five-second cadence continues across a save and load instead of restarting.
		/// </summary>
		[Save]
		private float _recheckTimer;

		/// <summary>
		/// Not saved: Prepare must rebuild it from the platform's unlock state after both
		/// construction and loading, or IsComplete and Recheck will hit a null list.
		/// </summary>
		private List<AchievementDefinition> _completedAchievements;

		/// <summary>
		/// Saved so the Utopia run of high happiness survives a save and load.
		/// </summary>
		[Save]
		private float _happinessDuration;

		/// <summary>
		/// Initializes a new instance of the <see cref="AchievementManager" /> class.
		/// </summary>
		/// <param name="owner">The world.</param>
		public AchievementManager(World owner)
		{
			this._owner = owner;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AchievementManager" /> class.
		/// Reserved for save-loading.
		/// </summary>
		[LoadConstructor]
		private AchievementManager()
		{
		}

		/// <summary>
		/// Called when an achievement is unlocked.
		/// </summary>
		public event Action<AchievementDefinition> AchievementUnlocked;

		/// <summary>
		/// Prepare this manager before using it.
		/// </summary>
		public void Prepare()
		{
			// Achievements already unlocked on the platform count as complete, so their checks are
			// skipped and their event is never raised again.
			this._completedAchievements = new List<AchievementDefinition>();
			foreach (AchievementDefinition achievement in DefinitionManager.Instance.achievementDefinitions.definitions)
			{
				if (SteamSuperManager.Instance.IsAchievementUnlocked(achievement))
				{
					this._completedAchievements.Add(achievement);
				}
			}
		}

		#pragma warning disable SA1642
		/// <summary>
		/// Is called upon world manager.
		/// </summary>
		/// <param name="deltaTime">Time since last update.</param>
		public void ManagedUpdate(float deltaTime)
		{
			// Interval timer: the leftover is carried over by adding 5 rather than resetting, so a
			// frame that overshoots by 0.3 s leaves 4.7 s until the next check.
			this._recheckTimer -= deltaTime;
			if (this._recheckTimer < 0f)
			{
				this._recheckTimer += 5f;
				// The fixed interval is passed rather than the frame delta, because Utopia
				// accumulates its duration once per check.
				this.Recheck(5f);
			}
		}
		#pragma warning restore SA1642

		/// <summary>
		/// Gets if an achievement has already been completed.
		/// </summary>
		/// <param name="definition">The definition to check.</param>
		/// <returns>If the achievement <paramref name="definition" /> was completed.</returns>
		public bool IsComplete(AchievementDefinition definition)
		{
			// Requires Prepare to have run first.
			return this._completedAchievements.Contains(definition);
		}

		private void Recheck(float deltaTime)
		{
			// Once added, a definition stays complete for the rest of the session and is skipped
			// here.
			foreach (AchievementDefinition definition in DefinitionManager.Instance.achievementDefinitions.definitions)
			{
				if (this._completedAchievements.Contains(definition))
				{
					continue;
				}

				if (this.AchievementPasses(definition, deltaTime))
				{
					this._completedAchievements.Add(definition);
					// Raised only once per definition, because the definition is added to the
					// completed list just before.
					this.AchievementUnlocked?.Invoke(definition);
				}
			}
		}

		private bool AchievementPasses(AchievementDefinition definition, float deltaTime)
		{
			switch (definition.designation)
			{
				// Passes when at least three ready taverns each sit at exactly their happiness
				// capacity.
				case AchievementDefinition.Designation.TavernBrawl:
					BuildingDefinition tavernDefinition = DefinitionManager.Instance.buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Tavern);
					var taverns = this._owner.Buildings.GetAll(tavernDefinition, BaseBuilding.State.Ready);
					int completedTaverns = 0;
					foreach (Building tavern in taverns)
					{
						// if full capacity is reached.
						if (tavern.HappinessAmount == tavernDefinition.happinessCapacity)
						{
							completedTaverns++;
						}
					}

					return completedTaverns >= 3;

				case AchievementDefinition.Designation.Utopia:
					// The duration only grows while total happiness stays at 20 or more; one check
					// below that resets it to zero.
					if (this._owner.TotalHappiness >= 20)
					{
						this._happinessDuration += deltaTime;
					}
					else
					{
						this._happinessDuration = 0f;
					}

					// Checks are 5 s apart, so this needs 60 checks in a row at or above the
					// threshold.
					return this._happinessDuration >= 300f; // 5 Minutes

				case AchievementDefinition.Designation.BalancedDiet:
					// One flag per food definition; with no food definitions the array is empty
					// and All returns true.
					List<ItemDefinition> food = DefinitionManager.Instance.itemDefinitions.definitions.Where(d => d.food).ToList();
					bool[] foodsMet = new bool[food.Count];
					BuildingDefinition granaryDefinition = DefinitionManager.Instance.buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary);
					var granaries = this._owner.Buildings.GetAll(granaryDefinition, BaseBuilding.State.Ready);
					foreach (Building granary in granaries)
					{
						IEnumerable<Item> items = this._owner.Items.GetAllAt(granary.TileCoord, i => i.ItemDefinition.food);
						// Granaries holding no food are skipped.
						if (items == null)
						{
							continue;
						}

						foreach ((Item item, int count) in items.CountDistinct(false, i => i.ItemDefinition))
						{
							// A food counts once a single granary holds at least storage space
							// minus 2 of it; for example, with space 10 it needs 8. Amounts in
							// different granaries are not added together.
							if (count >= granaryDefinition.storageSpace - 2)
							{
								foodsMet[food.IndexOf(item.ItemDefinition)] = true;
							}
						}
					}

					// Every food type must be met in some granary for this to pass.
					return foodsMet.All(s => s);
				case AchievementDefinition.Designation.None:
				default:
					// None and any unhandled designation are treated as invalid.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
