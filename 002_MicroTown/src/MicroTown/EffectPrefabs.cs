/*
 * Lists effect prefab assets and returns the first one whose designation matches.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/EffectPrefabs")]
	public class EffectPrefabs : ScriptableObject
	{
		[AssetList]
		[ValidateAllEnumValuesExceptDefaultUsed(nameof(EffectPrefab.designation))]
		public List<EffectPrefab> prefabs;

		[NotNull]
		[Pure]
		public EffectPrefab GetPrefab(EffectPrefab.Designation designation)
		{
			// First throws InvalidOperationException when no prefab carries the designation, so
			// asking for None fails unless some prefab is tagged None.
			return prefabs.First(p => p.designation == designation);
		}
	}
}
