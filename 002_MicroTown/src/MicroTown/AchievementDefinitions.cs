/*
 * Asset that holds the list of achievement definitions and finds one by its designation.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/AchievementDefinitions")]
	public class AchievementDefinitions : ScriptableObject
	{
		[CheckIfAllAssetsInFolderAreLinked, AssetList, ValidateNotNull] public List<AchievementDefinition> definitions;


		[NotNull]
		public AchievementDefinition GetDefinition(AchievementDefinition.Designation designation)
		{
			// A linear scan that returns the first match; any later definition with the same
			// designation is never returned.
			return definitions.FirstOrDefault(d => d.designation == designation);
		}
	}
}
