/*
 * Registry asset of item definitions with a lookup by designation and cached Tool and Clothing
 * definitions.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/ItemDefinitions")]
	public class ItemDefinitions : ScriptableObject
	{
		public ItemDefinition ToolDefinition { get; private set; }

		public ItemDefinition ClothingDefinition { get; private set; }

		[CheckIfAllAssetsInFolderAreLinked]
		[ValidateNotNull]
		[ValidateAllValuesUnique(nameof(ItemDefinition.designation))]
		[ValidateAllEnumValuesExceptDefaultUsed(nameof(ItemDefinition.designation))]
		public List<ItemDefinition> definitions;

		/// <summary>
		/// Must run before ToolDefinition or ClothingDefinition is read, because both stay null
		/// until then. It throws if the list lacks a Tool or a Clothing entry.
		/// </summary>
		public void Initialize()
		{
			ToolDefinition = GetDefinition(ItemDefinition.Designation.Tool);
			ClothingDefinition = GetDefinition(ItemDefinition.Designation.Clothing);
		}

		[Pure]
		[NotNull]
		public ItemDefinition GetDefinition(ItemDefinition.Designation designation)
		{
			return definitions.First(d => d.designation == designation);
		}
	}
}
