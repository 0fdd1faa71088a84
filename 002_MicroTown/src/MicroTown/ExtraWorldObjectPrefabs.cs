/*
 * Lists ExtraWorldObject prefabs and returns the first whose designation matches. Enumerable.First
 * throws InvalidOperationException when none does.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/ExtraWorldObjectPrefabs")]
	public class ExtraWorldObjectPrefabs : ScriptableObject
	{
		[AssetList]
		[ValidateAllEnumValuesExceptDefaultUsed(nameof(ExtraWorldObject.designation))]
		public List<ExtraWorldObject> prefabs;

		[NotNull]
		[Pure]
		public ExtraWorldObject GetPrefab(ExtraWorldObject.Designation designation)
		{
			return prefabs.First(p => p.designation == designation);
		}
	}
}
