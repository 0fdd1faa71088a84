/*
 * Holds, as one ScriptableObject asset, a list of material items and a table of construction and
 * deconstruction amounts for each ConstructionCost category, read through GetEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/ConstructionCosts")]
	public class ConstructionCosts : ScriptableObject
	{
		public enum ConstructionCost
		{
			None = 0,
			NormalBuilding = 10,
			AuxiliaryBuilding = 11,
			LargeBuilding = 12,
			MilitaryBuilding = 13,
			StoneRoad = 61,
			BrickRoad = 62,
			Monument = 100,
		}

		[Serializable]
		public class CostEntry
		{
			public ConstructionCost cost;
			[HorizontalGroup("Columns")]
			public List<int> constructAmounts;
			[HorizontalGroup("Columns")]
			public List<int> deconstructAmounts;
		}

		[ValidateNotNull]
		public List<ItemDefinition> materials;

		[ValidateAllValuesUnique(nameof(CostEntry.cost))]
		[ValidateAllEnumValuesExceptDefaultUsed(nameof(CostEntry.cost))]
		public List<CostEntry> entries;

		[Pure]
		public CostEntry GetEntry(ConstructionCost cost)
		{
			// Scans in list order and returns the first entry with a matching cost.
			// Enumerable.First throws InvalidOperationException when no entry has the requested
			// cost.
			return entries.First(e => e.cost == cost);
		}
	}
}
