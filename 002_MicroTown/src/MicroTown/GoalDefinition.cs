/*
 * Defines one goal asset: its designation, text and knowledge award, the conditions to fulfil, and
 * the requirements that gate it. RequirementsMet checks each requirement against the World's tech
 * manager, building collection and goal manager, and passes only when all of them pass. An empty
 * requirements list passes. The activeFromStart flag only greys out the requirements list in the
 * inspector; RequirementsMet does not read it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickSaver;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/GoalDefinition")]
	public class GoalDefinition : EntityDefinition
	{
		/// <summary>
		/// Explicit numbers fix each member's stored integer, because Unity serializes enum fields
		/// by value. The numbers 8, 11 and 16 have no member.
		/// </summary>
		public enum Designation
		{
			None,
			MaterialsPlanks = 1,
			MaterialsSlabs = 2,
			Housing = 3,
			Forestry = 4,
			BrewingBeer = 5,
			Medicine = 6,
			Beekeeping = 7,
			Smelting = 9,
			Weaponry = 10,
			Curing = 12,
			Bricklaying = 13,
			Bookbinding = 14,
			Clothing = 15,
			Baking = 17,
			Mining = 18,
			Farming = 19,
			Gardening = 20,
			BrewingMead = 21,
			Roads = 22,
		}

		[Serializable]
		public class GoalRequirement
		{
			public enum Requirement
			{
				None,
				AllTechsUnlocked,
				HaveBuldings,
				GoalComplete,
			}

			[ValidateNotDefault]
			public Requirement requirement;

			[ValidateNotNull]
			[NotNull]
			[EnableIf(nameof(requirement), Requirement.AllTechsUnlocked)]
			public TechDefinition tech;

			/// <summary>
			/// When set, this tech must be unlocked as well as tech; RequirementMet joins the two
			/// checks with AND.
			/// </summary>
			[CanBeNull]
			[EnableIf(nameof(tech))]
			public TechDefinition alternateTech;

			[ValidatePositive]
			[EnableIf(nameof(requirement), Requirement.HaveBuldings)]
			public int amount;

			[ValidateNotNull]
			[EnableIfAny(nameof(requirement), Requirement.GoalComplete)]
			public GoalDefinition goal;
		}

		/// <summary>
		/// CraftedItems and ConsumedItems take 1 and 2. HaveRoads follows HaveBuildings and so is
		/// 12.
		/// </summary>
		public enum Condition
		{
			None,
			CraftedItems,
			ConsumedItems,
			HaveBuildings = 11,
			HaveRoads,
			HaveVillagers = 20,
			CraftedTrees = 35,
		}

		[Serializable]
		public class ConditionEntry
		{
			[ValidateNotDefault]
			public Condition condition;

			[ValidateNotNull]
			[EnableIfAny(nameof(condition), Condition.CraftedItems, Condition.ConsumedItems)]
			public ItemDefinition item;

			[EnableIfAny(nameof(condition), Condition.HaveBuildings)]
			[ValidateNotNull]
			public BuildingDefinition building;

			[EnableIfAny(nameof(condition), Condition.HaveRoads)]
			[ValidateNotNull]
			public RoadDefinition road;

			/// <summary>
			/// Enabled in the inspector only once road is assigned.
			/// </summary>
			[EnableIf(nameof(road))]
			public RoadDefinition roadAlt;

			[ValidatePositive]
			[EnableIfAny(nameof(condition),
				Condition.CraftedItems, Condition.ConsumedItems, Condition.HaveBuildings, Condition.HaveRoads,
				Condition.HaveVillagers, Condition.CraftedTrees
			)]
			public int value;
		}

		[ExternalSaveValue]
		[ValidateNotDefault]
		public Designation designation;

		[ValidateNotEmpty]
		[ValidateCodexText]
		public string title;

		[ValidateNotEmpty]
		[ValidateCodexText]
		[TextArea]
		public string description;

		[DisableIf(nameof(activeFromStart))]
		public List<GoalRequirement> requirements;

		[ValidateNotEmpty]
		public List<ConditionEntry> entries;

		[ValidatePositive]
		public int knowledgeAward;

		public bool activeFromStart;

		public bool RequirementsMet(World world)
		{
			foreach (var requirement in requirements)
				if (!RequirementMet(world, requirement))
					return false;
			return true;
		}

		private bool RequirementMet(World world, GoalRequirement requirement)
		{
			switch (requirement.requirement)
			{
				case GoalRequirement.Requirement.None: return true;
				case GoalRequirement.Requirement.AllTechsUnlocked: return world.TechManager.IsTechUnlocked(requirement.tech) && (requirement.alternateTech == null || world.TechManager.IsTechUnlocked(requirement.alternateTech));
				// Counts every Ready building regardless of type. With an amount of 5, four ready
				// buildings fail and five pass.
				case GoalRequirement.Requirement.HaveBuldings: return world.Buildings.GetCount(BaseBuilding.State.Ready) >= requirement.amount;
				case GoalRequirement.Requirement.GoalComplete: return world.GoalManager.IsGoalCompletedOrClaimed(requirement.goal);
				// A requirement value outside the enum throws ArgumentOutOfRangeException, and
				// None counts as met.
				default: throw new ArgumentOutOfRangeException();
			}
		}
	}
}
