/*
 * Flashes a sprite or UI image and lets it settle back. Blink sets the chosen channel, white flash
 * or opacity, to full at once and holds it for half the duration. ManagedUpdate then ramps it
 * linearly to zero over the other half. Initialize must run first to find the SpriteRenderer or
 * Image on the same object, and the SpriteRenderer wins when both exist. Every write is scaled by
 * whiteoutPercent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FancySpriter
{
	public class SpriteFlasher : MonoBehaviour
	{
		public Method method;
		public Channel channel;
		public float fadeSpeed;
		public float whiteoutPercent;

		private Image _tintableImage;
		private SpriteRenderer _tintableSpriteRenderer;

		private State _state;
		private float _timer;
		private float _fadeDuration;

		public bool Idle => _state == State.Idle;
		public bool Hanging => _state == State.Hanging;
		public bool Fading => _state == State.Fading;

		public void Initialize()
		{
			_tintableImage = GetComponent<Image>();
			_tintableSpriteRenderer = GetComponent<SpriteRenderer>();
			// Starts with the channel cleared and the state Idle, so ManagedUpdate does nothing
			// until Blink is called.
			SetValue(0f);
			_state = State.Idle;
		}

		public void ManagedUpdate(float deltaTime)
		{
			switch (_state)
			{
				case State.Idle:
					break;
				case State.Hanging:
					_timer -= deltaTime;
					if (_timer <= 0f)
					{
						_state = State.Fading;
						// The timer is reloaded with the fade half of the duration, and any
						// overshoot past zero in the hanging phase is dropped.
						_timer = _fadeDuration;
					}

					break;
				case State.Fading:
					_timer -= deltaTime;
					// The value falls from 1 toward 0 as the timer runs out: with duration 1 the
					// fade lasts 0.5 s, and with 0.25 s left the value is 0.5 before
					// whiteoutPercent scaling.
					if (_timer <= 0f)
					{
						SetValue(0f);
						_state = State.Idle;
					}
					else
						SetValue(_timer / _fadeDuration);

					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public void Blink(float duration)
		{
			// A zero duration leaves the current state and value untouched.
			if (duration == 0f)
				return;
			_state = State.Hanging;
			_timer = duration / 2f;
			_fadeDuration = duration / 2f;
			SetValue(1f);
		}

		public void Dismiss()
		{
			// Clears the value without changing the state, so a blink in progress keeps running
			// and its Fading phase writes values again.
			SetValue(0f);
		}

		private float GetValue()
		{
			switch (channel)
			{
				case Channel.Flash:
					return _tintableSpriteRenderer != null
						? _tintableSpriteRenderer.GetTintedFlash()
						: _tintableImage.GetTintedFlash();
				case Channel.Opacity:
					return _tintableSpriteRenderer != null
						? _tintableSpriteRenderer.GetTintedOpacity()
						: _tintableImage.GetTintedOpacity();
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void SetValue(float value)
		{
			// Example: with whiteoutPercent 0.8, a full value of 1 is written as 0.8.
			var whiteouted = value * whiteoutPercent;

			switch (channel)
			{
				case Channel.Flash:
					if (_tintableSpriteRenderer != null)
						_tintableSpriteRenderer.SetTintedFlash(whiteouted);
					else
						_tintableImage.SetTintedFlash(whiteouted);
					break;
				case Channel.Opacity:
					if (_tintableSpriteRenderer != null)
						_tintableSpriteRenderer.SetTintedOpacity(whiteouted);
					else
						_tintableImage.SetTintedOpacity(whiteouted);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void LerpValue(float target, float amount)
		{
			switch (channel)
			{
				case Channel.Flash:
					if (_tintableSpriteRenderer != null)
						_tintableSpriteRenderer.LerpTintedFlash(target, amount);
					else
						_tintableImage.LerpTintedFlash(target, amount);
					break;
				case Channel.Opacity:
					if (_tintableSpriteRenderer != null)
						_tintableSpriteRenderer.LerpTintedOpacity(target, amount);
					else
						_tintableImage.LerpTintedOpacity(target, amount);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public enum Channel
		{
			Flash,
			Opacity
		}

		public enum Method
		{
			HangAndFade
		}

		private enum State
		{
			Fresh,
			Hanging,
			Fading,
			Idle
		}
	}
}
