/*
 * Registry asset of goal definitions with a lookup by designation.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/GoalDefinitions")]
	public class GoalDefinitions : ScriptableObject
	{
		[NotNull]
		public GoalDefinition GetDefinition(GoalDefinition.Designation designation)
		{
			// Returns the first definition in list order with that designation. FirstOrDefault
			// yields null when none matches rather than throwing.
			return definitions.FirstOrDefault(d => d.designation == designation);
		}

		[AssetsOnly]
		[CheckIfAllAssetsInFolderAreLinked]
		[ValidateNotNull]
		[ValidateAllValuesUnique(nameof(GoalDefinition.designation))]
		[ValidateAllEnumValuesExceptDefaultUsed(nameof(GoalDefinition.designation))]
		public List<GoalDefinition> definitions;
	}
}
