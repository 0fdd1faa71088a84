/*
 * A single asset of game-wide tuning values, grouped by topic: happiness thresholds and
 * productivity modifiers, population and food, construction timings and path smoothing, tool and
 * clothing usage, and one combat distance. It holds data only, with no logic.
 */
using System;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/GlobalValues")]
	public class GlobalValues : EntityDefinition
	{
		#region - - - - - Happiness - - - - -

		/// <summary>
		/// The validators ask for lowest and low to be negative and for high and highest to be
		/// positive. Nothing here orders them against each other.
		/// </summary>
		[Serializable]
		public class HappinessThresholds
		{
			[ValidateNegative]
			public int lowestThreshold;

			[ValidateNegative]
			public int lowThreshold;

			[ValidatePositive]
			public int highThreshold;

			[ValidatePositive]
			public int highestThreshold;
		}

		[Serializable]
		public class ProductivityValues
		{
			[ValidatePositive]
			[Range(0f, 1f)]
			public float lowestReduction;

			[ValidatePositive]
			[Range(0f, 1f)]
			public float lowReduction;

			[ValidatePositive]
			[Range(0f, 1f)]
			public float highIncrease;

			[ValidatePositive]
			[Range(0f, 1f)]
			public float highestIncrease;
		}

		public HappinessThresholds happinessThresholds;

		[ValidatePositive]
		public int numberOfHomelessForUnhappiness;

		[ValidatePositive]
		public int minNumberOfVillagersForUnhappiness;

		[ValidatePositive]
		public int numberOfVillagersForUnhappiness;

		public ProductivityValues productivityValues;
		
		#endregion

		/// <summary>
		/// Field initializers supply values only for newly created or reset assets. An existing
		/// asset keeps its stored numbers, so edit the asset rather than these defaults.
		/// </summary>
		[ValidatePositive]
		public int startingPopulation = 8;

		[ValidatePositive]
		public float unitStarveTime = 30;

		[ValidateNotNegative]
		public int minFoodStoredToSpawnUnit = 10;

		#region - - - - - Construction - - - - -

		[ValidatePositive]
		public float buildingConstructionDuration = 5f;

		[ValidatePositive]
		public float buildingConstructionPreparationDuration = 1f;

		[ValidatePositive]
		public float buildingDeconstructionDuration = 20f;

		[ValidatePositive]
		public float roadConstructionDuration = 5f;

		[ValidatePositive]
		public float roadDeconstructionDuration = 20f;

		[Range(0f, 1f)]
		public float pathSmoothingPointifySegmentSize = 0.2f;

		[Range(0f, 1f)]
		public float pathSmoothingAveragingStrength = 0.8f;
		#endregion

		#region - - - - - Work - - - - -

		[ValidatePositive]
		public float extraToolEfficiency = 0.3f;

		[ValidatePositive]
		public float toolSupplyUsageSpeed = 0.05f;

		[ValidatePositive]
		public float clothingSupplyUsageSpeed = 0.05f;

		#endregion

		#region - - - - - Combat - - - - -

		[ValidatePositive]
		public float unitAttackSpotMinDistance = 0.15f;

		#endregion
	}
}
