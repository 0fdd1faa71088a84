/*
 * Eases a sprite's tinted opacity toward one of three configured levels: FadeIn, FadePartial and
 * FadeOut only set the target, and ManagedUpdate, called each frame after Initialize, moves the
 * alpha toward it.
 */
using UnityEngine;

namespace FancySpriter
{
	public class SpriteFader : MonoBehaviour
	{
		public SpriteRenderer spriteRenderer;

		public float fullColor;
		public float partialColor;
		public float noColor;
		public float fadeInSpeed;
		public float fadeOutSpeed;

		private float _targetOpacity;

		public void Initialize()
		{
			_targetOpacity = noColor;
			spriteRenderer.SetTintedOpacity(noColor);
		}

		public void ManagedUpdate(float deltaTime)
		{
			var currentOpacity = spriteRenderer.GetTintedOpacity();
			// Rising or equal opacity uses fadeInSpeed and falling uses fadeOutSpeed; Mathf.Lerp
			// clamps the fraction deltaTime*speed to 1, so a large step snaps straight to the
			// target.
			var lerpSpeed = _targetOpacity >= currentOpacity ? fadeInSpeed : fadeOutSpeed;

			spriteRenderer.LerpTintedOpacity(_targetOpacity, deltaTime * lerpSpeed);
		}

		public void FadeOut()
		{
			_targetOpacity = noColor;
		}

		public void FadePartial()
		{
			_targetOpacity = partialColor;
		}

		public void FadeIn()
		{
			_targetOpacity = fullColor;
		}
	}
}
