/*
 * Checks single game systems on their own: each test adds the components it needs, wires their
 * fields by hand and calls Initialize before use. The state test drives Game through EngineLoop
 * frames and reads the order of hooks from a static list. The controls test writes a SaveBox to a
 * file under DataPath and reads it back, to show the data survives the trip. Because every class
 * here sits in the Engine collection, xUnit runs these tests one after another, since they share
 * engine state such as the screen and the cursor.
 */
using System.Collections.Generic;
using System.IO;
using MicroTown;
using Rewired;
using SystemSaver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.MicroTownGame {
    [Collection("Engine")]
    public class GameSystemTests : GameFixture {
        // Records the hooks Game calls on its systems.
        private class Probe : GameSystem {
            /// <summary>
            /// Static, so every Probe and every test writes to the same list, and a test must clear
            /// it before starting the game.
            /// </summary>
            public static readonly List<string> Calls = new List<string>();
            public override void Initialize() => Calls.Add("Initialize");
            public override void GameStarted() => Calls.Add("GameStarted");
            public override void WorldStarted(World world) => Calls.Add("WorldStarted");
            public override void AlwaysUpdate(float deltaTime) => Calls.Add("Always");
            public override void SystemUpdate(float deltaTime) => Calls.Add("System");
            public override void GameplayUpdate(float deltaTime) => Calls.Add("Gameplay");
            public override void GameplayPaused() => Calls.Add("Paused");
            public override void GameplayPausedUpdate(float deltaTime) => Calls.Add("PausedUpdate");
            public override void GameplayResumed() => Calls.Add("Resumed");
            public override void WorldDismantling() => Calls.Add("WorldDismantling");
        }

        [Fact]
        public void GameStartsInMenuAndUpdatesItsSystemsByState() {
            Probe.Calls.Clear();
            // Initialize and GameStarted lead the expected list, ahead of any per-frame hook.
            var game = StartGame(typeof(ApplicationManager), typeof(Probe));
            var switches = new List<(Game.State, Game.State)>();
            // Subscribed after StartGame, so only the switches made from here on are recorded, and
            // the test expects exactly two of them.
            game.GameStateSwitched += (from, to) => switches.Add((from, to));

            Assert.Equal(Game.State.Menu, game.CurrentState);
            EngineLoop.RunFrame();
            game.Pause();
            EngineLoop.RunFrame();
            game.Resume();
            EngineLoop.RunFrame();

            // The hooks run each frame depend on the state: Menu runs Always then System, Paused
            // runs Always then PausedUpdate, and Playing runs Always then Gameplay. Pause fires
            // Paused, and Resume fires Resumed, before the next frame. WorldStarted and
            // WorldDismantling never appear, since no world is started.
            Assert.Equal(new[] { "Initialize", "GameStarted", "Always", "System", "Paused", "Always", "PausedUpdate", "Resumed", "Always", "Gameplay" },
                Probe.Calls);
            // Pausing from Menu goes to Paused, and resuming goes on to Playing rather than back
            // to Menu.
            Assert.Equal(new[] { (Game.State.Menu, Game.State.Paused), (Game.State.Paused, Game.State.Playing) }, switches);
        }

        /// <summary>
        /// The Rewired storage has to be assigned before Initialize. CreateNewData then puts the
        /// new-save bindings in place, so each test starts from the same bindings.
        /// </summary>
        private static ControlsManager Controls() {
            var controls = Add<ControlsManager>();
            controls.rewiredStorage = controls.gameObject.AddComponent<UserDataStore_FakePlayerPrefs>();
            controls.Initialize();
            controls.CreateNewData(SaveableGameSystem.CreateReason.NewSave);
            return controls;
        }

        [Fact]
        public void ControlBindingsTravelInTheProfileBlob() {
            var controls = Controls();
            var helper = controls.RewiredPlayer.controllers;
            // Replaces or creates the UISubmit element in the keyboard's map, so that UISubmit
            // reads as H before saving.
            helper.maps.GetMap<KeyboardMap>(helper.Keyboard.id, 0, 0)
                .ReplaceOrCreateElementMap(ElementAssignment.KeyboardKeyAssignment(KeyCode.H, ModifierKeyFlags.None, RewiredConsts.Actions.UISubmit, Pole.Positive));
            Assert.Equal("H", controls.GetKeybindString(RewiredConsts.Actions.UISubmit));

            var box = new SaveBox();
            // The blob is stored under the identifier the controls report and is read back below
            // as CO, so the two have to match.
            box.AppendBlob(controls.GetSaveIdentifier(), controls.GetSaveData(SaveableGameSystem.SaveReason.OptionsChanged));
            var file = Path.Combine(DataPath, "Profile.sav");
            box.Upload(new BinaryFileSaveProvider(file), 5);
            // Going back to new data drops the H binding, so an H after loading can only have come
            // from the file.
            controls.CreateNewData(SaveableGameSystem.CreateReason.NewSave);
            Assert.Equal("<UNB>", controls.GetKeybindString(RewiredConsts.Actions.UISubmit));

            var read = new SaveBox();
            read.Download(new BinaryFileSaveProvider(file), 5, 5);
            controls.DistributeLoadedData(read.GetBlobFor("CO"), SaveableGameSystem.LoadReason.Normal);

            Assert.Equal("H", controls.GetKeybindString(RewiredConsts.Actions.UISubmit));
            // Leaves the controls on new-save bindings for whatever runs next.
            controls.CreateNewData(SaveableGameSystem.CreateReason.NewSave);
        }

        [Fact]
        public void BindingsFromBeforeVersionTwoGainTabForSpeedUp() {
            var controls = Controls();
            // A version 1 blob, below version 2, whose REW dictionary is empty; after loading it,
            // SpeedUp is expected to read Tab.
            var old = new SaveBlob(1);
            old.SetStringStringDictionary("REW", new Dictionary<string, string>());

            controls.DistributeLoadedData(old, SaveableGameSystem.LoadReason.Normal);

            Assert.Equal("Tab", controls.GetKeybindString(RewiredConsts.Actions.SpeedUp));
            controls.CreateNewData(SaveableGameSystem.CreateReason.NewSave);
        }

        /// <summary>
        /// Bare prefabs with no renderers, all seven containers on the pool manager's own
        /// transform, and a WorldManager initialized ahead of the pools.
        /// </summary>
        private static PoolManager Pools() {
            var pools = Add<PoolManager>();
            pools.tilePrefab = Add<TileWorldObject>();
            pools.propPrefab = Add<PropWorldObject>();
            pools.buildingPrefab = Add<BuildingWorldObject>();
            pools.itemPrefab = Add<ItemWorldObject>();
            pools.unitPrefab = Add<UnitWorldObject>();
            pools.roadPrefab = Add<RoadWorldObject>();
            pools.tileContainer = pools.propContainer = pools.buildingContainer = pools.itemContainer =
                pools.unitContainer = pools.roadContainer = pools.extrasContainer = pools.transform;
            Add<WorldManager>().Initialize();
            pools.Initialize();
            return pools;
        }

        [Fact]
        public void PooledWorldObjectsThatMustNotBeUpdatedAreNot() {
            var pools = Pools();

            // Takes one object from each pool except buildings, and keeps none of the results.
            _ = pools.GetTile(pools.tilePrefab);
            _ = pools.GetProp(pools.propPrefab);
            _ = pools.GetItem(pools.itemPrefab);
            _ = pools.GetUnit(pools.unitPrefab);
            _ = pools.GetRoad(pools.roadPrefab);

            // No assertion follows: the test passes if a gameplay update over the objects just
            // handed out completes without throwing.
            pools.GameplayUpdate(0.1f);
        }

        // A building's flag goes back to the pool when its extras clear, and the next one shown reuses it.
        [Fact]
        public void ExtraTakenBackFromItsPoolIsShownActive() {
            var pools = Pools();
            var flag = Add<FlagWorldObject>();
            flag.designation = ExtraWorldObject.Designation.Flag;
            // The flag must carry the Flag designation, since that decides the pool it goes back
            // to and is also what Show asks for.
            pools.ReturnExtraWorldObject(flag);

            // A new extras object on its own container asks for a Flag and is handed the returned
            // one, so that flag is expected active again.
            new WorldObjectExtras(new GameObject("extras container").transform).Show(ExtraWorldObject.Designation.Flag);

            Assert.True(flag.gameObject.activeSelf);
        }

        [Fact]
        public void FocusLossShowsTheCursor_AndFocusGainGrabsOnlyWhatGameplayGrabbed() {
            var cursor = Add<CursorManager>();
            cursor.Initialize();

            // GameplayResumed makes gameplay take the cursor. While it is taken, losing focus
            // shows the cursor and regaining focus hides it again.
            cursor.GameplayResumed();
            EngineLoop.SetFocus(false);
            Assert.True(Cursor.visible);
            EngineLoop.SetFocus(true);
            Assert.False(Cursor.visible);

            // After GameplayPaused, gameplay no longer holds the cursor, so the same loss and gain
            // of focus leave it visible.
            cursor.GameplayPaused();
            EngineLoop.SetFocus(false);
            EngineLoop.SetFocus(true);
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void RepeatedShakesKeepTheStrongestScaledAmount() {
            Add<Options>().Initialize();
            // Set on Options.Instance after Options is initialized and before the shake manager
            // is.
            Options.Instance.GameplayShakeMode = ScreenshakeManager.ShakeMode.Exaggerated;
            var shake = Add<ScreenshakeManager>();
            shake.Initialize();
            shake.shakeAmounts.someAmount = 1f;
            shake.overallAmountMultiplier = 1f;
            shake.shakeDistanceIncreaseSpeed = 1f;

            for (var i = 0; i < 3; i++) shake.ShakeFromSomething();
            shake.GameplayUpdate(1f);

            // Three shakes of amount 1, with every multiplier at 1, give an offset of 2 and not 3,
            // so repeated shakes do not add up; the remaining factor of 2 comes with the
            // Exaggerated mode. The last argument compares to four decimal places.
            Assert.Equal(2f, shake.CameraShakeOffset.magnitude, 4);
        }

        [Fact]
        public void AutomaticUIScaleIsOneAndAHalfFrom1200Lines() {
            var panels = Add<QuickPanel.PanelManager>();
            // The panel manager gets a container, an empty prefab list and a fader before
            // UIManager.Initialize runs with it.
            panels.panelContainer = panels.gameObject.AddComponent<RectTransform>();
            panels.panelPrefabs = new List<QuickPanel.Panel>();
            panels.panelFader = panels.gameObject.AddComponent<QuickPanel.DefaultPanelFader>();
            var ui = Add<UIManager>();
            ui.panelManager = panels;
            ui.canvasScaler = ui.gameObject.AddComponent<CanvasScaler>();
            ui.Initialize();
            Add<FontManager>().Initialize();
            Add<Options>().Initialize();

            // At 1920x1200 the screen is 1200 lines high, which is expected to select Scaled15x
            // with a canvas scale factor of 1.5 on the next AlwaysUpdate.
            Screen.SetResolution(1920, 1200, FullScreenMode.FullScreenWindow);
            try {
                ui.AlwaysUpdate(0.1f);
                Assert.Equal((UIScale.Scaled15x, 1.5f), (ui.CurrentScale, ui.canvasScaler.scaleFactor));
            }
            finally {
                // Runs even when the assertion fails, putting the screen back to 1920x1080 for the
                // other tests that share the engine.
                Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            }
        }

        [Theory]
        [InlineData(GameSpeed.Regular, 1)]
        [InlineData(GameSpeed.SpedUp, 2)]
        public void EverySpeedRunsItsTicksPerFrame(GameSpeed speed, int ticks) {
            // Regular maps to 1 tick per frame and SpedUp to 2.
            Assert.Equal(ticks, Add<WorldManager>().GameSpeedToValue(speed));
        }

        [Fact]
        public void ProgressBarShowsTheWholePercentInItsText() {
            var bar = Add<ProgressBar>();
            bar.maskImage = bar.gameObject.AddComponent<Image>();
            bar.label = bar.gameObject.AddComponent<TextMeshProUGUI>();
            bar.text = "Loading %%%";

            // Setting fillAmount alone updates both the mask and the label, with no frame run.
            bar.fillAmount = 0.999f;

            // 0.999 shows as 99, not 100, so the percent is cut to a whole number rather than
            // rounded. The %%% in the text becomes that number, a space and a percent sign.
            Assert.Equal("Loading 99 %", bar.label.text);
            Assert.Equal(0.999f, bar.maskImage.fillAmount);
        }
    }
}
