/*
 * Definition asset listing, per item, a set of building portions that each carry an amount held to
 * 1–6 by the inspector Range. Each item also has an adjustable flag, and the asset has min and max
 * bounds whose defaults match that same 1–6.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
	[CreateAssetMenu(menuName = "Own/DeliveryProportionSetup")]
	public class DeliveryProportionSetup : EntityDefinition
	{
		[Serializable]
		public class Portion
		{
			[ValidateNotNull]
			public BuildingDefinition building;

			[Range(1, 6)]
			public int amount;
		}

		[Serializable]
		public class Entry
		{
			[ValidateNotNull]
			public ItemDefinition item;

			public List<Portion> portions;

			public bool adjustable = true;
		}

		public List<Entry> entries;

		public int min = 1;
		public int max = 6;
	}
}
