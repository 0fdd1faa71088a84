/*
 * Decides which destination receives a delivered item, following per-item proportions copied from
 * a setup definition and saved with the game. The mixed-target Choose weighs buildings against
 * roads by their summed capacity, then hands off to a typed overload. The building overload raises
 * each portion's demand and picks the highest, so over many calls the picks follow the configured
 * ratios.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickSaver;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MicroTown
{
	[Saveable]
	public class DeliveryProportions
	{
		[Saveable]
		public class Entry
		{
			[Save] public bool adjustable;
			[SaveExternal] public ItemDefinition item;
			[Save] public List<Portion> portions;

			public Entry(DeliveryProportionSetup.Entry setupEntry)
			{
				adjustable = setupEntry.adjustable;
				item = setupEntry.item;
				portions = new List<Portion>();
				foreach (var setupPortion in setupEntry.portions)
				{
					var portion = new Portion(setupPortion);
					portions.Add(portion);
				}
			}

			[LoadConstructor]
			public Entry()
			{
			}
		}

		[Saveable]
		public class Portion
		{
			[SaveExternal] public BuildingDefinition building;
			[Save] public int proportion;
			/// <summary>
			/// Accumulated share of at most 1; it grows on every choice and drops by one when this
			/// portion is picked.
			/// </summary>
			[Save] public float demand;

			public Portion(DeliveryProportionSetup.Portion setupPortion)
			{
				building = setupPortion.building;
				proportion = setupPortion.amount;
			}

			[LoadConstructor]
			public Portion()
			{
			}
		}

		[Save] public List<Entry> entries;

		public DeliveryProportions(DeliveryProportionSetup setup)
		{
			entries = new List<Entry>();
			foreach (var setupEntry in setup.entries)
			{
				entries.Add(new Entry(setupEntry));
			}
		}

		[LoadConstructor]
		DeliveryProportions()
		{
		}

		[OnLoaded]
		void OnLoaded()
		{
			UpgradeAfterLoad();
		}

		/// <summary>
		/// Adds entries for setup items missing from the save; entries that were already saved keep
		/// their old portions.
		/// </summary>
		void UpgradeAfterLoad()
		{
			foreach (var setupEntry in DefinitionManager.Instance.deliveryProportionSetup.entries)
			{
				if (entries.FirstOrDefault(e => e.item == setupEntry.item) == null)
				{
					entries.Add(new Entry(setupEntry));
				}
			}
		}

		/// <summary>
		/// Static, so shared by all instances and refilled at the start of each mixed-target call.
		/// </summary>
		static readonly List<(BuildingDefinition, int)> _buildingTargets = new List<(BuildingDefinition, int)>();
		static readonly List<(RoadDefinition, int)> _roadTargets = new List<(RoadDefinition, int)>();

		public EntityDefinition Choose(ItemDefinition item, [NotNull] List<(EntityDefinition, int)> targets)
		{
			_buildingTargets.Clear();
			var buildingCapacity = 0;
			_roadTargets.Clear();
			var roadCapacity = 0;
			foreach (var target in targets)
			{
				var entity = target.Item1;
				switch (entity)
				{
					case BuildingDefinition building:
						_buildingTargets.Add((building, target.Item2));
						buildingCapacity += target.Item2;
						continue;
					case RoadDefinition road:
						_roadTargets.Add((road, target.Item2));
						roadCapacity += target.Item2;
						continue;
				}

				// Entities that are neither buildings nor roads are rejected.
				throw new ArgumentOutOfRangeException();
			}

			// Buildings win with probability buildingCapacity / total, so capacities 3 and 1 give
			// 0.75; with no building targets, roads are always chosen.
			if (_buildingTargets.Count > 0 && Random.value <= (float) buildingCapacity / (buildingCapacity + roadCapacity))
			{
				return Choose(item, _buildingTargets);
			}

			return Choose(item, _roadTargets);
		}

		public BuildingDefinition Choose(ItemDefinition item, [NotNull] List<(BuildingDefinition, int)> targets)
		{
			var entry = entries.FirstOrDefault(e => e.item == item);
			if (entry == null)
			{
				// Items without an entry go to the first target.
				return targets[0].Item1;
			}

			// When the first target has storage space, proportions are skipped and a random target
			// is taken.
			if (targets.First().Item1.storageSpace > 0)
			{
				return targets.GetRandom().Item1;
			}

			var targetPortions = entry.portions.Where(por => targets.Any(buil => buil.Item1 == por.building)).ToList();
			// Max keeps the divisor at least 1 if no listed portion matches a target.
			var totalProportion = Math.Max(1, targetPortions.Sum(p => p.proportion));
			foreach (var otherPortion in entry.portions)
			{
				// increase by proportion capacity
				var otherCapacity = targets.ExtractFirst(buil => buil.Item1 == otherPortion.building, buil => buil.Item2);
				// Demand grows by proportion / total proportion of the portions among the targets and
				// is capped at 1. For example, 2 / 6 adds about 0.33.
				otherPortion.demand += (float) otherPortion.proportion / totalProportion * Mathf.Min(otherCapacity, 1);
				if (otherPortion.demand > 1)
				{
					otherPortion.demand = 1;
				}
			}

			// With proportions 1 and 2, each call adds 0.33 and 0.67. Demands go 0.33/0.67 (second
			// picked, drops to -0.33), then 0.67/0.33 (first picked), then 0/1 (second picked),
			// giving a 1:2 split every three calls.
			var porti = targetPortions.ExtractMax(por => por.demand);

			// Picking a portion spends one unit of demand, so other portions catch up on later
			// calls.
			porti.demand--;

			return porti.building;
		}

		public RoadDefinition Choose(ItemDefinition item, [NotNull] List<(RoadDefinition, int)> targets)
		{
			// Do not have storage entries for roads yet.

			return targets.GetRandom().Item1;
		}

		public List<Entry> GetAdjustableEntries()
		{
			return entries.Where(e => e.adjustable).ToList();
		}
	}
}
