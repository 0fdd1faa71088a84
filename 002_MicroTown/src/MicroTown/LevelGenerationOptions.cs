/*
 * Configuration asset for level generation that holds a list of entries. Each entry bundles
 * terrain, temperature and humidity settings of one shared shape with a set of feature limits
 * named after elevation, temperature and humidity. It holds data only.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/LevelGenerationOptions")]
	public class LevelGenerationOptions : EntityDefinition
	{
		[Serializable]
		public class Entry
		{
			/// <summary>
			/// TemperatureEntry and HumidityEntry repeat these same fields as separate classes, so
			/// the settings for each map are edited independently.
			/// </summary>
			[Serializable]
			public class TerrainEntry
			{
				[ValidatePositive]
				public float scale;

				[ValidatePositive]
				public int passes;

				[ValidatePositive]
				public float persistence;

				public AnimationCurve upperBound;

				public AnimationCurve lowerBound;

				public AnimationCurve normalizationRange;

				/// <summary>
				/// Range attributes only limit inspector sliders; values written from code are not
				/// clamped.
				/// </summary>
				[Range(0f, 1f)] public float minCenterValue;

				[Range(0f, 1f)] public float maxCenterValue;
			}

			[Serializable]
			public class TemperatureEntry
			{
				[ValidatePositive]
				public float scale;

				[ValidatePositive]
				public int passes;

				[ValidatePositive]
				public float persistence;

				public AnimationCurve upperBound;
				public AnimationCurve lowerBound;
				public AnimationCurve normalizationRange;

				[Range(0f, 1f)] public float minCenterValue;

				[Range(0f, 1f)] public float maxCenterValue;
			}

			[Serializable]
			public class HumidityEntry
			{
				[ValidatePositive]
				public float scale;

				[ValidatePositive]
				public int passes;

				[ValidatePositive]
				public float persistence;

				public AnimationCurve upperBound;
				public AnimationCurve lowerBound;
				public AnimationCurve normalizationRange;

				[Range(0f, 1f)] public float minCenterValue;

				[Range(0f, 1f)] public float maxCenterValue;
			}

			[Serializable]
			public class FeatureEntry
			{
				/// <summary>
				/// This is the only limit allowed below zero, running from -1 to 0; the others run
				/// from 0 to 1.
				/// </summary>
				[Range(-1f, 0f)] public float deepWaterElevationLimit;

				[Range(0f, 1f)] public float sandElevationLimit;
				[Range(0f, 1f)] public float clayTemperatureLimit;
				[Range(0f, 1f)] public float rocksTemperatureLimit;

				[Range(0f, 1f)] public float emptyGrasslandsElevationLimit;

				[Range(0f, 1f)] public float midGrasslandsTemperatureLimit;

				[Range(0f, 1f)] public float highGrasslandsTemperatureLimit;

				[Range(0f, 1f)] public float treeElevationLimit;

				/// <summary>
				/// FormerlySerializedAs lets Unity load values stored under the name
				/// treeClimateLimit into this field. Removing it would reset that value in assets
				/// still saved under the old name.
				/// </summary>
				[FormerlySerializedAs("treeClimateLimit")]
				[Range(0f, 1f)] public float treeTemperatureLimit;

				[FormerlySerializedAs("treeDensityClimateLimit")]
				[Range(0f, 1f)] public float treeDensityTemperatureLimit;

				[Range(0f, 1f)] public float treeEvergreenHumidityStart;

				[Range(0f, 1f)] public float treeEvergreenHumidityEnd;

				[Range(0f, 1f)] public float shrubberyHumidityLowerLimit;

				[Range(0f, 1f)] public float shrubberyHumidityUpperLimit;

				[Range(0f, 1f)] public float flowersHumidityLowerLimit;

				[Range(0f, 1f)] public float flowersHumidityUpperLimit;

				[ValidateNotNegative]
				public int cleanupIterations;

				[Range(-1, 6)] public int consumeSimilarLimit;
			}

			/// <summary>
			/// Each entry owns one instance of every section. Unity deserializes these plain
			/// serializable classes inline, so they are not null in loaded assets.
			/// </summary>
			public TerrainEntry terrain;
			public TemperatureEntry temperature;
			public HumidityEntry humidity;
			public FeatureEntry features;
		}

		public List<Entry> entries;
	}
}
