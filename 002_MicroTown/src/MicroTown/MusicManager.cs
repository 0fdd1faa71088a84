/*
 * Plays one music track at a time, choosing the main-menu or gameplay track when the game moves
 * between the menu and a world, and cross-fades through a QuickCycler. AlwaysUpdate advances the
 * swapper each frame. While a switch is in progress it plays the outgoing clip fading out, or the
 * incoming clip fading in if there is no outgoing clip; otherwise it plays the current clip at
 * full volume. The loudness is the product of Volume as a percentage, volumeMultiplier and the
 * chosen clip's own volume.
 */
using System;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
	public class MusicManager : GameSystem
	{
		private class TrackSwapper : QuickCycler<AudioClip>
		{
			public TrackSwapper(AudioClip startingValue, float switchDuration) : base(startingValue, switchDuration)
			{
			}
		}

		[ValidateNotNull] public AudioSource source;
		[ValidateNotNull] public MusicClips clips;
		[ValidatePositive] public float volumeMultiplier = 0.75f;

		public static MusicManager Instance { get; private set; }

		private bool _disabled;
		public bool Disabled
		{
			get => _disabled;
			// Setting the flag immediately starts or stops music through PlayOrStop.
			set
			{
				_disabled = value;
				PlayOrStop();
			}
		}

		/// <summary>
		/// A percentage: 100 contributes a factor of 1.
		/// </summary>
		public int Volume { get; set; }

		private float _clipVolumeMultiplier;

		private TrackSwapper _trackSwapper;

		public override void Initialize()
		{
			Instance = this;

			// The swapper must exist before Disabled is set, because the setter calls PlayOrStop,
			// which uses it.
			_trackSwapper = new TrackSwapper(null, 0.5f);
			Disabled = true;

			PlayOrStop();

			Game.Instance.GameStateSwitched += OnGameStateSwitched;
		}

		private void OnGameStateSwitched(Game.State lastState, Game.State newState)
		{
			// Only menu-to-world and world-to-menu changes switch music; Playing to Paused and
			// back leaves the track alone.
			bool menuToWorld = lastState == Game.State.Menu && (newState is Game.State.Playing or Game.State.Paused);
			bool worldToMenu = (lastState is Game.State.Playing or Game.State.Paused) && newState == Game.State.Menu;

			if (worldToMenu)
			{
				SwitchToMainMenuMusic();
			}
			else if (menuToWorld)
			{
				SwitchToGameplayMusic();
			}
		}

		public override void GameStarted() { }
		public override void WorldStarted(World world) { }

		public override void AlwaysUpdate(float deltaTime)
		{
			_trackSwapper.ManagedUpdate(deltaTime);

			if (_trackSwapper.Switching)
			{
				if (_trackSwapper.CurrentValue == null)
				{
					source.clip = _trackSwapper.NextValue;
					// Fading in from silence: with SwitchProgress at 0.25 the new clip plays at a
					// quarter of the total volume.
					source.volume = _trackSwapper.SwitchProgress * GetTotalVolume();
				}
				else
				{
					source.clip = _trackSwapper.CurrentValue;
					source.volume = (1f - _trackSwapper.SwitchProgress) * GetTotalVolume();
				}
			}
			else
			{
				source.clip = _trackSwapper.CurrentValue;
				source.volume = GetTotalVolume();
			}

			if (source.clip != null && !source.isPlaying)
			{
				source.Play();
			}
		}

		public override void SystemUpdate(float deltaTime) { }
		public override void GameplayUpdate(float deltaTime) { }
		public override void GameplayPaused() { }
		public override void GameplayPausedUpdate(float deltaTime) { }
		public override void GameplayResumed() { }
		public override void WorldDismantling() { }

		private void SwitchToGameplayMusic()
		{
			if (Disabled)
			{
				return;
			}

			MusicClips.Entry entry = clips.GetEntry(MusicClips.Purpose.Gameplay);
			// The clip multiplier changes right away, so a track that is still fading out is
			// scaled by the new entry's volume.
			_clipVolumeMultiplier = entry.volume;
			_trackSwapper.Switch(entry.clip);
		}

		private void SwitchToMainMenuMusic()
		{
			if (Disabled)
			{
				return;
			}

			MusicClips.Entry entry = clips.GetEntry(MusicClips.Purpose.MainMenu);
			_clipVolumeMultiplier = entry.volume;
			_trackSwapper.Switch(entry.clip);
		}

		private float GetTotalVolume()
		{
			// For example, Volume 80 with volumeMultiplier 0.75 and a clip volume of 0.5 gives 0.8
			// × 0.75 × 0.5 = 0.3.
			return Volume / 100f * volumeMultiplier * _clipVolumeMultiplier;
		}

		private void PlayOrStop()
		{
			if (Disabled)
			{
				_trackSwapper.Switch(null);
				return;
			}

			// When enabled, a track is started only if none is current, chosen by game state; any
			// state other than Menu, Playing or Paused throws.
			if (_trackSwapper.CurrentValue == null)
			{
				switch (Game.Instance.CurrentState)
				{
					case Game.State.Menu:
						SwitchToMainMenuMusic();
						break;
					case Game.State.Playing:
					case Game.State.Paused:
						SwitchToGameplayMusic();
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}
