/*
 * Describes a construction menu as tabs of rows, where each row holds items that point at either a
 * building or a road definition. ItemEntry.RequirementsMet checks the chosen definition's
 * requirements against a World. The limits given to the size validators (6 tabs, each with at most
 * 6 rows of at most 3 items) cap the layout at 108 items.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/ConstructionEntryDefinitions")]
	public class ConstructionEntryDefinitions : ScriptableObject
	{
		public enum Designation
		{
			Building,
			Road,
		}

		[Serializable]
		public class ItemEntry
		{
			public Designation designation;

			[EnableIf(nameof(designation), Designation.Building)]
			[ValidateNotNull]
			public BuildingDefinition buildingDefinition;

			[EnableIf(nameof(designation), Designation.Road)]
			[ValidateNotNull]
			public RoadDefinition roadDefinition;

			/// <summary>
			/// Reads only the definition that matches designation, so the other field may stay
			/// empty. A designation value outside the two members throws
			/// ArgumentOutOfRangeException.
			/// </summary>
			public bool RequirementsMet(World world)
			{
				switch (designation)
				{
					case Designation.Building: return buildingDefinition.requirements.Met(world);
					case Designation.Road: return roadDefinition.requirements.Met(world);
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		[Serializable]
		public class RowEntry
		{
			[ValidateSizeNotGreaterThan(3)]
			public List<ItemEntry> items;
		}

		[Serializable]
		public class TabEntry
		{
			[ValidateNotNull]
			public Sprite icon;

			[ValidateNotEmpty]
			public string tooltipCaption;

			[ValidateNotEmpty]
			[TextArea]
			public string tooltipContainer;

			[ValidateSizeNotGreaterThan(6)]
			public List<RowEntry> rows;
		}

		[ValidateSize(6)]
		public List<TabEntry> tabs;
	}
}
