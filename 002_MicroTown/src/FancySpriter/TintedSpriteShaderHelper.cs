/*
 * Stores three tint parameters in the color of a SpriteRenderer or UI Image. Red holds the inverse
 * of the white flash amount, blue the inverse of the fade amount, and alpha the opacity. Every
 * setter writes green as 0. The getters undo the inversion, and the Lerp variants interpolate in
 * the uninverted space before storing the result inverted again. Image has only flash and opacity
 * variants, with no fade.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FancySpriter
{
	public static class TintedSpriteShaderHelper
	{
		public static void SetTintedFlashAndOpacity(this SpriteRenderer spriteRenderer,
			float whiteTintAmount, float opacity)
		{
			// Flash 0 gives red 1 and flash 1 gives red 0; blue is kept and green is reset to 0.
			spriteRenderer.color = new Color(1f - whiteTintAmount, 0f, spriteRenderer.color.b, opacity);
		}

		public static void SetTintedFlash(this SpriteRenderer spriteRenderer, float whiteTintAmount)
		{
			spriteRenderer.color = new Color(1f - whiteTintAmount, 0f, spriteRenderer.color.b,
				spriteRenderer.color.a);
		}

		public static void LerpTintedFlash(this SpriteRenderer spriteRenderer, float targetFlash, float amount)
		{
			// Example: red 0.4 means flash 0.6; lerping toward 0 by 0.5 gives flash 0.3, which is
			// written back as red 0.7.
			spriteRenderer.color = new Color(1f - Mathf.Lerp(1f - spriteRenderer.color.r, targetFlash, amount), 0f,
				spriteRenderer.color.b, spriteRenderer.color.a);
		}

		public static void SetTintedOpacity(this SpriteRenderer spriteRenderer, float opacity)
		{
			// Only alpha takes the new value; red and blue carry over, so flash and fade survive
			// an opacity write.
			spriteRenderer.color = new Color(spriteRenderer.color.r, 0f, spriteRenderer.color.b, opacity);
		}

		public static void LerpTintedOpacity(this SpriteRenderer spriteRenderer, float targetOpacity, float amount)
		{
			spriteRenderer.color = new Color(spriteRenderer.color.r, 0f, spriteRenderer.color.b,
				Mathf.Lerp(spriteRenderer.color.a, targetOpacity, amount));
		}

		public static void SetTintedFade(this SpriteRenderer spriteRenderer, float fade)
		{
			// Fade is stored inverted in blue, the same way flash is stored in red: fade 0 gives
			// blue 1.
			spriteRenderer.color = new Color(spriteRenderer.color.r, 0f, 1f - fade, spriteRenderer.color.a);
		}

		public static void LerpTintedFade(this SpriteRenderer spriteRenderer, float targetFade, float amount)
		{
			// Interpolates the uninverted fade; Mathf.Lerp clamps amount to the range 0 to 1.
			spriteRenderer.color = new Color(spriteRenderer.color.r, 0f,
				1f - Mathf.Lerp(1f - spriteRenderer.color.b, targetFade, amount),
				spriteRenderer.color.a);
		}

		public static float GetTintedOpacity(this SpriteRenderer spriteRenderer)
		{
			return spriteRenderer.color.a;
		}

		public static float GetTintedFlash(this SpriteRenderer spriteRenderer)
		{
			return 1f - spriteRenderer.color.r;
		}

		public static float GetTintedFade(this SpriteRenderer spriteRenderer)
		{
			return 1f - spriteRenderer.color.b;
		}


		public static void SetTintedFlashAndOpacity(this Image image,
			float whiteTintAmount, float opacity)
		{
			image.color = new Color(1f - whiteTintAmount, 0f, image.color.b, opacity);
		}

		public static void SetTintedFlash(this Image image, float whiteTintAmount)
		{
			image.color = new Color(1f - whiteTintAmount, 0f, image.color.b, image.color.a);
		}


		public static float GetTintedFlash(this Image image)
		{
			return 1f - image.color.r;
		}

		public static void LerpTintedFlash(this Image image, float targetFlash, float amount)
		{
			// Same inverted-red interpolation as the SpriteRenderer overload.
			image.color = new Color(1f - Mathf.Lerp(1f - image.color.r, targetFlash, amount), 0f,
				image.color.b, image.color.a);
		}

		public static void SetTintedOpacity(this Image image, float opacity)
		{
			image.color = new Color(image.color.r, 0f, image.color.b, opacity);
		}

		public static void LerpTintedOpacity(this Image image, float targetOpacity, float amount)
		{
			image.color = new Color(image.color.r, 0f, image.color.b,
				Mathf.Lerp(image.color.a, targetOpacity, amount));
		}

		public static float GetTintedOpacity(this Image image)
		{
			return image.color.a;
		}
	}
}
