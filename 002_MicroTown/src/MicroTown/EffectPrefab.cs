/*
 * Wraps one particle system as a visual effect tagged with a Designation. Begin plays it, Stop
 * ends emission and lets live particles run out, and Clear removes them at once. The Stopped event
 * reports when Unity says the system has stopped.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
	public class EffectPrefab : MonoBehaviour
	{
		public enum Designation
		{
			None,
			Smoke = 10,
			Sawdust,
			Husk,
			Sparks,
			Leaf,
			Petal,
			Dirt,
			Leaves,
			StoneChips,
			IronChips,
			CoalChips,
			GoldChips,
			Fibre,
			Flame,
			ThickSmoke,
			Bees,
		}

		public event Action<EffectPrefab> Stopped;

		[ValidateNotNull]
		[ChildGameObjectsOnly]
		public ParticleSystem particleSystem;

		public Designation designation;

		public bool burstable;

		public void Begin()
		{
			particleSystem.Play();
		}

		public void Stop()
		{
			particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Clear()
		{
			particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}

		[UsedImplicitly]
		private void OnParticleSystemStopped()
		{
			Stopped?.Invoke(this);
		}
	}
}
