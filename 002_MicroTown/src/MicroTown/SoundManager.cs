/*
 * Plays sound effects either flat, through one shared 2D AudioSource, or placed in the world
 * through pooled WorldAudioSource instances. Initialize builds the pool, which the positioned path
 * needs, and GameplayUpdate advances the pool. Each play picks a random clip from the effect's
 * entry and multiplies the entry's volume by the global Volume.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;
using QuickCoord;

namespace MicroTown {
	public class SoundManager : GameSystem {
		public static SoundManager Instance { get; private set; }

		[ValidateNotNull]
		public AudioListener          listener;
		[ValidateNotNull]
		public AudioSource            source2D;

		[ValidateNotNull]
		public WorldAudioSource worldAudioSourcePrefab;
		[ValidateNotNegative]
		public int worldAudioSourcePrepoolCount;
		[ValidateNotNull]
		public Transform          worldAudioSourceContainer;

		[ValidateNotNull]
		public SoundEffectClips clips;

		/// <summary>
		/// When true, PlaySoundEffect returns at once and plays nothing.
		/// </summary>
		public bool Disabled { get; set; }

		/// <summary>
		/// Starts at 0 until Volume is assigned, and it multiplies every effect's volume.
		/// </summary>
		private float _volume;
		public float Volume {
			get => _volume;
			set => _volume = value;
		}

		private ElementPool<WorldAudioSource> _worldAudioSources;

		public override void Initialize() {
			Instance = this;

			// The pool is filled in advance with worldAudioSourcePrepoolCount sources placed under
			// worldAudioSourceContainer.
			_worldAudioSources = new ElementPool<WorldAudioSource>(worldAudioSourcePrefab, worldAudioSourcePrepoolCount, worldAudioSourceContainer, true);
		}

		public override void GameStarted() {}
		public override void WorldStarted(World world) {}

		public override void AlwaysUpdate(float deltaTime) {}
		public override void SystemUpdate(float deltaTime) {}

		public override void GameplayUpdate(float deltaTime) {
			// Pooled sources are advanced only through gameplay updates.
			_worldAudioSources.ManagedUpdate(deltaTime);
		}

		public override void GameplayPaused() {}
		public override void GameplayPausedUpdate(float deltaTime) {}
		public override void GameplayResumed() {}
		public override void WorldDismantling() {}

		public void PlaySoundEffect(SoundEffect soundEffect, [CanBeNull] Coord? coord = null) {
			if (Disabled) {
				return;
			}

			var entry = clips.GetEntry(soundEffect);
			var clip = entry.clips.GetRandom();

			// With no coordinate the clip plays in 2D; an entry volume of 0.5 with Volume 0.8
			// plays at 0.4.
			if (coord == null) {
				source2D.PlayOneShot(clip, entry.volume * _volume);
			}
			else {
				var source = _worldAudioSources.GetObject();
				// Keeps the source's current height and takes only the horizontal position from
				// the coordinate.
				source.transform.position = WorldObject.CoordToPosition(coord.Value, source.transform.position.y);
				source.Play(clip, entry.volume * _volume);
			}
		}
	}
}
