using QuickTween;
using UnityEngine;
using Xunit;

namespace Tests.MicroTownLibs {
    [Collection("Engine")]
    public class TweenTests {
        public TweenTests() => EngineLoop.Reset();

        private static TweenScale Scale(bool autoPlay) {
            var tween = new GameObject("tween").AddComponent<TweenScale>();
            tween.autoPlay = autoPlay;
            tween.startValue = new Vector3(0, 0, 0);
            tween.endValue = new Vector3(2, 4, 2);
            tween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            tween.duration = 1;
            return tween;
        }

        [Fact]
        public void AutoPlayedTween_ReachesItsEndValueOverFrames_ThenStops() {
            var tween = Scale(true);
            Frames.Run(0.25f, 2);
            Assert.False(tween.Stopped);
            Assert.InRange(tween.transform.localScale.y, 0.5f, 3.5f);

            Frames.Run(0.25f, 3);
            Assert.True(tween.Stopped);
            Assert.Equal(new Vector3(2, 4, 2), tween.transform.localScale);
        }

        [Fact]
        public void Tween_WaitsForPlay_AndAbandonHoldsItWhereItIs() {
            var tween = Scale(false);
            tween.transform.localScale = new Vector3(9, 9, 9);
            Frames.Run(0.25f, 2);
            Assert.True(tween.Stopped);
            Assert.Equal(new Vector3(9, 9, 9), tween.transform.localScale);

            tween.Play();
            Assert.Equal(new Vector3(0, 0, 0), tween.transform.localScale);
            Frames.Run(0.25f, 2);
            var reached = tween.transform.localScale;
            tween.Abandon();
            Frames.Run(0.25f, 4);
            Assert.True(tween.Stopped);
            Assert.Equal(reached, tween.transform.localScale);
        }

        [Fact]
        public void TweenGroup_PlaysOpacityAfterItsDelay_OnTheCanvasGroup() {
            var go = new GameObject("fader");
            var group = go.AddComponent<CanvasGroup>();
            var opacity = go.AddComponent<TweenFloatOpacity>();
            opacity.autoPlay = false;
            opacity.startValue = 0;
            opacity.endValue = 0.5f;
            opacity.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            opacity.duration = 0.5f;
            var tweens = go.AddComponent<TweenGroup>();
            tweens.tweens = new Tween[] { opacity };

            tweens.Play(0.5f);
            Frames.Run(0.25f, 2);
            Assert.Equal(0f, group.alpha);
            Frames.Run(0.25f, 2);
            Assert.Equal(0.5f, group.alpha);
            Assert.True(opacity.Stopped);
        }
    }
}
