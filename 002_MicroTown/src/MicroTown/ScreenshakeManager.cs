/*
 * Turns shake requests into a smoothed camera offset. Shake raises a decaying amplitude, scaled by
 * the player's ShakeMode, and turns the shake direction by a random angle from the previous one.
 * GameplayUpdate eases CameraShakeOffset toward direction times amplitude while the amplitude
 * fades toward zero, so nothing moves outside gameplay updates. WorldDismantling clears both.
 */
using System;
using UnityEngine;

namespace MicroTown {
	public class ScreenshakeManager : GameSystem {
		public enum ShakeMode {
			None,
			Reduced,
			Normal,
			Exaggerated
		}

		public static ScreenshakeManager Instance { get; private set; }

		[Serializable]
		public struct ShakeAmounts {
			public float someAmount;
		} 
		
		public ShakeAmounts shakeAmounts;
		public float overallAmountMultiplier;
		public float shakeAmplitudeDecreaseSpeed;
		public float shakeDistanceIncreaseSpeed;
		public float shakeDistanceDecreaseSpeed;
		public float minRandomAngleDifference;
		public float maxRandomAngleDifference;

		private float _currentAmplitude;
		private Vector2 _shakeDirection;
		private float _lastShakeAngle;
		
		public Vector2 CameraShakeOffset { get; private set; }

		public override void Initialize() {
			Instance = this;
		}

		public override void GameStarted() {
		}

		public override void WorldStarted(World world) {
		}

		public override void AlwaysUpdate(float deltaTime) {
		}

		public override void SystemUpdate(float deltaTime) {
		}

		/// <summary>
		/// Moving outward uses shakeDistanceIncreaseSpeed and moving back uses
		/// shakeDistanceDecreaseSpeed. Lerp clamps its fraction to 1, so when speed times deltaTime
		/// reaches 1 the offset jumps straight to the target.
		/// </summary>
		public override void GameplayUpdate(float deltaTime) {
			var shakeOffset = _shakeDirection * _currentAmplitude;
			var currentMagnitude = CameraShakeOffset.magnitude;
			var newMagnitude = shakeOffset.magnitude;
			var speed = currentMagnitude > newMagnitude ? shakeDistanceDecreaseSpeed : shakeDistanceIncreaseSpeed;
			CameraShakeOffset = Vector2.Lerp(CameraShakeOffset, shakeOffset, speed * deltaTime);
			// Each frame removes a fraction of the amplitude: with speed 2 and deltaTime 0.1, an
			// amplitude of 1 becomes 0.8.
			_currentAmplitude = Mathf.Lerp(_currentAmplitude, 0f, shakeAmplitudeDecreaseSpeed * deltaTime);
		}

		public override void GameplayPaused() {
		}

		public override void GameplayPausedUpdate(float deltaTime) {
		}

		public override void GameplayResumed() {
		}

		public override void WorldDismantling() {
			_currentAmplitude = 0f;
			CameraShakeOffset = new Vector2(0f, 0f);
		}

		public void ShakeFromSomething() {
			Shake(shakeAmounts.someAmount);
		}
		
		private void Shake(float amount) {
			var shakeMultiplier = ShakeMultiplierFromMode(Options.Instance.GameplayShakeMode);
			// The new amount is scaled by the multipliers, then the stronger of it and the current
			// amplitude is kept. In None mode a new shake adds nothing.
			_currentAmplitude = Mathf.Max(_currentAmplitude, amount * overallAmountMultiplier * shakeMultiplier);
			// The turn is a random angle between the two limits, converted from degrees to
			// radians, then given a random sign so the new direction swings either way from the
			// last.
			var angleDiff = UnityEngine.Random.Range(minRandomAngleDifference, maxRandomAngleDifference) * Mathf.Deg2Rad;
			if (UnityEngine.Random.value > 0.5f) {
				angleDiff = -angleDiff;
			}
			var angle = _lastShakeAngle + angleDiff;
			_shakeDirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			_lastShakeAngle = angle;
			// Only angles above one full turn are wrapped; cosine and sine give the same direction
			// either way.
			if (_lastShakeAngle > Mathf.PI * 2f) {
				_lastShakeAngle -= Mathf.PI * 2f;
			}
		}

		/// <summary>
		/// Reduced gives 0.35, so a shake amount of 1 with overallAmountMultiplier 1 becomes an
		/// amplitude of 0.35.
		/// </summary>
		private float ShakeMultiplierFromMode(ShakeMode mode) {
			switch (mode) {
				case ShakeMode.None:
					return 0f;
				case ShakeMode.Reduced:
					return 0.35f;
				case ShakeMode.Normal:
					return 1f;
				case ShakeMode.Exaggerated:
					return 2f;
				default:
					throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
			}
		}
	}
}
