/*
 * Per-use effect settings that EffectUser.Apply and StartNewEffect read.
 */
using System;
using UnityEngine;

namespace MicroTown
{
	[Serializable]
	public class EffectSetup
	{
		public EffectPrefab.Designation designation;

		[Sirenix.OdinInspector.DisableIf(nameof(designation), EffectPrefab.Designation.None)]
		public Vector2 offset;

		[Sirenix.OdinInspector.DisableIf(nameof(designation), EffectPrefab.Designation.None)]
		public bool requiresActiveUsage;
	}
}
