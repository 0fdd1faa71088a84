/*
 * Designer-created asset that defines one achievement by pairing a designation enum value with a
 * string id that must not be empty.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
	/// <summary>
	/// Achievements are per profile
	/// </summary>
	[CreateAssetMenu(menuName = "Own/AchievementDefinition")]
	public class AchievementDefinition : EntityDefinition
	{
		public enum Designation
		{
			None,
			TavernBrawl,
			Utopia,
			BalancedDiet
		}

		/// <summary>
		/// The designation is flagged for external saving and must not be left at None.
		/// </summary>
		[ExternalSaveValue, ValidateNotDefault] public Designation   designation;
		[ValidateNotEmpty]                      public string id;
	}
}
