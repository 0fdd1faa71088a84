/*
 * Drives at most one effect instance for a container through a Disabled, Idle, Playing and
 * Stopping state machine. Prepare must run first, because Apply, Burst and Clear throw in
 * Disabled; Clear returns the user to Disabled. Apply compares the wanted setup with the current
 * state and fetches, swaps, fades out or resumes effects from EffectManager. A faded effect goes
 * back to the manager when its Stopped event fires.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
	public class EffectUser
	{
		private enum State
		{
			Disabled,
			Idle,
			Playing,
			Stopping,
		}

		[NotNull]
		public Transform Container { get; }

		private EffectPrefab _effect;

		private State _state;

		public EffectUser([NotNull] Transform container)
		{
			Container = container;
			_state = State.Disabled;
		}

		public void Prepare()
		{
			_state = State.Idle;
		}

		public void Clear()
		{
			switch (_state)
			{
				case State.Idle: _state = State.Disabled; break;
				case State.Playing:
				{
					_effect.Clear();
					EffectManager.Instance.ReturnEffect(_effect);
					_effect = null;
					_state = State.Disabled;
					break;
				}
				case State.Stopping:
				{
					// Detaching the handler before returning the instance keeps a later Stopped
					// from that instance from reaching this user.
					_effect.Stopped -= OnEffectStopped;
					_effect.Clear();
					EffectManager.Instance.ReturnEffect(_effect);
					_effect = null;
					_state = State.Disabled;
					break;
				}
				default: throw new ArgumentOutOfRangeException();
			}
		}

		public void Apply([CanBeNull] EffectSetup setup, bool activelyUsed)
		{
			// The effect is unwanted when there is no setup, when its designation is None, or when
			// it needs active use and activelyUsed is false.
			if (setup == null || setup.designation == EffectPrefab.Designation.None || (setup.requiresActiveUsage && !activelyUsed)) {
				switch (_state) {
					case State.Playing:
					{
						_state = State.Stopping;
						// Subscribing before Stop puts the handler in place whenever Stopped is
						// raised. OnEffectStopped then returns the instance and sets the state to
						// Idle.
						_effect.Stopped += OnEffectStopped;
						_effect.Stop();
						break;
					}
					case State.Idle: break;
					case State.Stopping: break;
					default: throw new ArgumentOutOfRangeException();
				}
			} else {
				switch (_state)
				{
					case State.Idle:
					{
						_state = State.Playing;
						StartNewEffect(setup);
						break;
					}
					case State.Playing:
					{
						if (_effect.designation != setup.designation) {
							_effect.Clear();
							EffectManager.Instance.ReturnEffect(_effect);
							_effect = null;
							StartNewEffect(setup);
						}
						break;
					}
					case State.Stopping:
					{
						if (_effect.designation != setup.designation) {
							_state = State.Playing;
							_effect.Stopped -= OnEffectStopped;
							_effect.Clear();
							EffectManager.Instance.ReturnEffect(_effect);
							_effect = null;
							StartNewEffect(setup);
						} else {
							_state = State.Playing;
							// The same effect is still fading, so this detaches the handler and
							// restarts that instance instead of fetching a new one.
							_effect.Stopped -= OnEffectStopped;
							_effect.Begin();
						}
						break;
					}
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		public void Burst()
		{
			switch (_state)
			{
				case State.Playing:
				{
					if (_effect.burstable) {
						var burst = _effect.particleSystem.emission.GetBurst(0);
						// Emits the first burst's maximum count at once; for example, a maxCount
						// of 12 gives 12 particles.
						_effect.particleSystem.Emit((int)burst.maxCount);
					}
					break;
				}
				case State.Idle: break;
				case State.Stopping: break;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		private void StartNewEffect(EffectSetup setup)
		{
			_effect = EffectManager.Instance.GetEffect(setup.designation);
			// Passing false for worldPositionStays keeps the prefab's local values. The 2D offset
			// maps x to x and y to z, so (0.5, -0.2) becomes (0.5, 0, -0.2).
			_effect.transform.SetParent(Container, false);
			var offset = setup.offset;
			_effect.transform.localPosition = new Vector3(offset.x, 0f, offset.y);
			_effect.Begin();
		}

		private void OnEffectStopped([NotNull] EffectPrefab caller)
		{
			_state = State.Idle;
			_effect.Stopped -= OnEffectStopped;
			EffectManager.Instance.ReturnEffect(_effect);
			_effect = null;
		}
	}
}
