/*
 * Definition asset for one item type: its designation, singular and plural names, description,
 * world prefab, requirements, icon and stack sprites, and food, weapon and perishable flags.
 */
using System.Collections.Generic;
using OdinExtraAttributes;
using QuickSaver;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/ItemDefinition")]
	public class ItemDefinition : EntityDefinition
	{
		/// <summary>
		/// Members without a value count on from the last explicit one: Plank is 11 after Log = 10,
		/// and Beer is 31 after Wheat = 20.
		/// </summary>
		public enum Designation
		{
			None,
			Log = 10,
			Plank,
			Sapling,
			StoneSlab,
			Stone,
			Clay,
			Sand,
			UnfiredBrick,
			Brick,
			Grout,
			Wheat = 20,
			Flour,
			Bread,
			Pig,
			Pork,
			Ham,
			Water,
			Carrot,
			Tomato,
			Potato,
			Barley,
			Beer,
			Mead = 33,
			PaperPulp = 35,
			Paper,
			Book,
			Codex,
			IronOre = 40,
			Coal,
			IronIngot,
			Tool,
			Firewood = 44,
			Glass = 48,
			Sword = 50,
			Bow,
			Hemp = 52,
			Herb = 60,
			Medicine,
			Seedling,
			Honey = 70,
			Honeycomb,
			Sliver = 80,
			Yarn,
			Fabric,
			Clothing,

			VillagerCorpse = 90,
			ZombieCorpse,
		}

		public const int maxStackSize = 4;

		[ExternalSaveValue]
		[ValidateNotDefault]
		public Designation designation;

		[ValidateNotEmpty]
		public string displayName;

		[ValidateNotEmpty]
		public string displayNamePlural;

		public bool displayNameIsSingular;

		[TextArea]
		[ValidateNotEmpty]
		[ValidateCodexText]
		public string displayDescription;

		[ValidateNotNull]
		public ItemWorldObject prefab;

		public Requirements requirements;

		[ValidateNotNull]
		public Sprite sprite;

		[ValidateNotNull]
		public List<Sprite> stackSprites;

		/// <summary>
		/// The food and weapon flags each grey out the other in the inspector, so only one can be
		/// ticked there.
		/// </summary>
		[DisableIf(nameof(weapon))]
		public bool food;

		[DisableIf(nameof(food))]
		public bool weapon;

		public bool perishable;
	}
}
