/*
 * Default panel animation built at Initialize from QuickTween components: a scale tween when
 * scaleStartValue is below 1, and an opacity tween with a CanvasGroup when opacityStartValue is
 * below 1. Opening runs from the start value to full in 0.075 s, and closing reverses in 0.1 s. A
 * tween that was not built counts as finished.
 */
using QuickTween;
using UnityEngine;

namespace QuickPanel
{
	public class QuickPanelTweener : PanelTweener
	{
		public float scaleStartValue = .95f;
		/// <summary>
		/// Defaults to 0, so unless it is set in the inspector the opacity tweens are built and a
		/// panel fades in from fully transparent.
		/// </summary>
		public float opacityStartValue ;

		private const float openingTime = .075f;
		private const float closingTime = .1f;

		private TweenScale _openingScaleTween;
		private TweenFloatOpacity _openingOpacityTween;

		private TweenScale _closingScaleTween;
		private TweenFloatOpacity _closingOpacityTween;

		public override void Initialize(Panel panel)
		{
			// A value of 1 or more skips the scale tweens. With 0.95, opening scales from 0.95 to
			// 1 and closing goes back to 0.95.
			if (scaleStartValue < 1f)
			{
				_openingScaleTween = gameObject.AddComponent<TweenScale>();
				_openingScaleTween.autoPlay = false;
				_openingScaleTween.startValue = new Vector3(scaleStartValue, scaleStartValue, scaleStartValue);
				_openingScaleTween.endValue = new Vector3(1, 1, 1);
				// A linear curve from (0,0) to (1,1).
				_openingScaleTween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
				_openingScaleTween.duration = openingTime;

				_closingScaleTween = gameObject.AddComponent<TweenScale>();
				_closingScaleTween.autoPlay = false;
				_closingScaleTween.startValue = new Vector3(1, 1, 1);
				_closingScaleTween.endValue = new Vector3(scaleStartValue, scaleStartValue, scaleStartValue);
				_closingScaleTween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
				_closingScaleTween.duration = closingTime;
			}

			if (opacityStartValue < 1f)
			{
				// Adds a CanvasGroup only when none exists. The repeat check further down then
				// finds this one, so at most one is added.
				if (GetComponent<CanvasGroup>() == null)
				{
					gameObject.AddComponent<CanvasGroup>();
				}

				_openingOpacityTween = gameObject.AddComponent<TweenFloatOpacity>();
				_openingOpacityTween.autoPlay = false;
				_openingOpacityTween.startValue = opacityStartValue;
				_openingOpacityTween.endValue = 1;
				_openingOpacityTween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
				_openingOpacityTween.duration = openingTime;

				if (GetComponent<CanvasGroup>() == null)
				{
					gameObject.AddComponent<CanvasGroup>();
				}

				_closingOpacityTween = gameObject.AddComponent<TweenFloatOpacity>();
				_closingOpacityTween.autoPlay = false;
				_closingOpacityTween.startValue = 1;
				_closingOpacityTween.endValue = opacityStartValue;
				_closingOpacityTween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
				_closingOpacityTween.duration = closingTime;
			}
		}

		/// <summary>
		/// Does nothing; this tweener keeps no per-frame state of its own.
		/// </summary>
		public override void ManagedUpdate(float deltaTime)
		{
		}

		public override void Opening()
		{
			if (_openingScaleTween != null)
			{
				_openingScaleTween.Play();
			}

			if (_openingOpacityTween != null)
			{
				_openingOpacityTween.Play();
			}
		}

		public override bool OpenTweenFinished()
		{
			// With both tweens skipped this is true at once, so opening completes without
			// animation.
			return (_openingScaleTween == null || _openingScaleTween.Stopped) &&
			       (_openingOpacityTween == null || _openingOpacityTween.Stopped);
		}

		public override void Closing()
		{
			if (_closingScaleTween != null)
			{
				_closingScaleTween.Play();
			}

			if (_closingOpacityTween != null)
			{
				_closingOpacityTween.Play();
			}
		}

		public override bool CloseTweenFinished()
		{
			return (_closingScaleTween == null || _closingScaleTween.Stopped) &&
			       (_closingOpacityTween == null || _closingOpacityTween.Stopped);
		}
	}
}
