using System.Collections.Generic;
using QuickPanel;
using QuickTween;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.MicroTownLibs {
    [Collection("Engine")]
    public class PanelTests {
        public class TestPanel : Panel {
            public readonly List<string> log = new List<string>();
            public override void Initialized() => log.Add("Initialized");
            public override void ManagedUpdate(float deltaTime) { }
            protected override void Opening() => log.Add("Opening");
            protected override void Opened() => log.Add("Opened");
            protected override void Closing() => log.Add("Closing");
            protected override void Closed() => log.Add("Closed");
        }

        public class DialogPanel : TestPanel { }

        private readonly PanelManager _manager;
        private readonly RectTransform _container;
        private readonly RectTransform _inputBlocker;
        private readonly CanvasGroup _fader;

        // Built as the game's scene holds it: a container of panels with the input blocker and a
        // fader image among them, whose fade and unfade tween groups drive its opacity.
        public PanelTests() {
            EngineLoop.Reset();
            var root = new GameObject("ui");
            _container = Rect("panels", root.transform);
            _inputBlocker = Rect("input blocker", _container);

            var faderObject = Rect("fader", _container).gameObject;
            _fader = faderObject.AddComponent<CanvasGroup>();
            _fader.alpha = 0;
            var fader = root.AddComponent<DefaultPanelFader>();
            fader.fader = faderObject.AddComponent<Image>();
            fader.tweenFade = Group(faderObject, 0, 1);
            fader.tweenUnfade = Group(faderObject, 1, 0);

            _manager = root.AddComponent<PanelManager>();
            _manager.panelContainer = _container;
            _manager.panelPrefabs = new List<Panel> { Prefab<TestPanel>("confirm panel"), Prefab<DialogPanel>("dialog") };
            _manager.panelSorter = root.AddComponent<HierarchyPanelSorter>();
            _manager.inputBlocker = root.AddComponent<InputBlocker>();
            _manager.inputBlocker.blocker = _inputBlocker;
            _manager.panelFader = fader;
            _manager.defaultPanelTweener = new GameObject("tweener").AddComponent<DefaultPanelTweener>();
            _manager.defaultPanelBlocker = Rect("blocker", null).gameObject.AddComponent<DefaultPanelBlocker>();
            _manager.defaultPanelBlocker.blocker = (RectTransform)_manager.defaultPanelBlocker.transform;
            _manager.Initialize();
        }

        private static T Prefab<T>(string name) where T : Panel {
            var prefab = Rect(name, null).gameObject;
            prefab.SetActive(false);
            var panel = prefab.AddComponent<T>();
            panel.panelTweener = prefab.AddComponent<QuickPanelTweener>();
            panel.defaultFadingSetup = PanelFader.FadingSetup.Fade;
            panel.modality = Panel.Modality.Modal;
            return panel;
        }

        private static RectTransform Rect(string name, Transform parent) {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            if (parent != null) rect.SetParent(parent, false);
            return rect;
        }

        private static TweenGroup Group(GameObject target, float from, float to) {
            var tween = target.AddComponent<TweenFloatOpacity>();
            tween.autoPlay = false;
            tween.startValue = from;
            tween.endValue = to;
            tween.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            tween.duration = 0.1f;
            var group = target.AddComponent<TweenGroup>();
            group.tweens = new Tween[] { tween };
            return group;
        }

        // Six frames of 25 ms outlast the panel tweens (75 ms opening, 100 ms closing).
        private void Frames6() => Frames.Run(0.025f, 6, () => _manager.ManagedUpdate(0.025f));

        [Fact]
        public void OpenPanel_TweensItOpenBehindTheBlocker_ThenClosePanelHidesIt() {
            var panel = _manager.OpenPanel<TestPanel>();
            Assert.Same(_container, panel.transform.parent);
            Assert.True(_manager.IsPanelOpenOrOpening<TestPanel>());
            Assert.False(_manager.IsPanelOpen<TestPanel>());
            Assert.True(_inputBlocker.gameObject.activeSelf);
            Assert.Equal(0.95f, panel.transform.localScale.x, 4);
            Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);

            Frames6();
            Assert.True(_manager.IsPanelOpen<TestPanel>());
            Assert.Equal(new[] { "Initialized", "Opening", "Opened" }, panel.log);
            Assert.False(_inputBlocker.gameObject.activeSelf);
            Assert.Equal(1f, panel.transform.localScale.x, 4);
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha, 4);
            // The fader sits just under the panel that asked for it and fades in.
            var below = _container.GetChild(0);
            for (var i = 1; _container.GetChild(i) != panel.transform; i++) below = _container.GetChild(i);
            Assert.Same(_fader.transform, below);
            Frames6();
            Assert.Equal(1f, _fader.alpha, 4);

            Assert.True(_manager.ClosePanel<TestPanel>());
            Assert.True(_inputBlocker.gameObject.activeSelf);
            Frames6();
            Assert.False(_manager.IsPanelOpenOrOpening<TestPanel>());
            Assert.False(panel.gameObject.activeSelf);
            Frames6();
            Assert.Equal(0f, _fader.alpha, 4);
            Assert.Equal(new[] { "Initialized", "Opening", "Opened", "Closing", "Closed" }, panel.log);
            Assert.False(_manager.ClosePanel<TestPanel>());

            // A closed panel is opened again rather than created anew.
            Assert.Same(panel, _manager.OpenPanel<TestPanel>());
        }

        // A close asked for while opening waits for the open tween, then closes without the
        // panel ever being open.
        [Fact]
        public void ClosePanel_WhileOpening_WaitsForTheOpenTween_ThenCloses() {
            var panel = _manager.OpenPanel<TestPanel>();
            Assert.True(_manager.ClosePanel<TestPanel>());
            Frames.Run(0.025f, 1, () => _manager.ManagedUpdate(0.025f));
            Assert.Equal(new[] { "Initialized", "Opening" }, panel.log);

            Frames6();
            Frames6();
            Assert.Equal(new[] { "Initialized", "Opening", "Closing", "Closed" }, panel.log);
            Assert.False(panel.gameObject.activeSelf);
        }

        // A close asked of a panel that is already closed leaves it free to open again.
        [Fact]
        public void RequestClosing_OfAClosedPanel_LeavesItFreeToOpen() {
            var panel = _manager.OpenPanel<TestPanel>();
            Frames6();
            _manager.ClosePanel<TestPanel>();
            Frames6();
            panel.RequestClosing();

            Assert.Same(panel, _manager.OpenPanel<TestPanel>());
            Frames6();
            Assert.True(_manager.IsPanelOpen<TestPanel>());
        }

        [Fact]
        public void OnlyTheTopModalPanelIsInteractable() {
            var panel = _manager.OpenPanel<TestPanel>();
            Frames6();
            var dialog = _manager.OpenPanel<DialogPanel>();
            Frames6();

            Assert.True(_manager.IsPanelInteractable(dialog));
            Assert.False(_manager.IsPanelInteractable(panel));
        }
    }
}
