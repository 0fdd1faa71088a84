/*
 * Drives the console program's start-up inside xunit, one engine frame at a time. The constructor
 * registers the program's scenes, and Run loads the first scene and pumps frames, collecting the
 * loading bar's distinct labels and whatever the engine wrote to stderr. ReadProfile reads the
 * profile file at ProfilePath back and fails the test unless the download succeeds. The tests
 * check the bar and the menu state, that the profile is saved and reread, the report Main prints,
 * and that bad profiles get replaced. EngineLoop.Reset comes before each further start in the same
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MicroTown;
using MicroTownStart;
using SystemSaver;
using Tests.MicroTownGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start {
    // The game's start as the console program runs it: its scene registration, then frames.
    [Collection("Engine")]
    public class StartTests : GameFixture {
        public StartTests() {
            Program.RegisterScenes();
        }

        // Loads the first scene and runs frames; returns the bar's labels and what the engine logged
        // as errors (exceptions in messages are logged and the frame goes on).
        private (List<string> labels, string errors) Run(int frames = 10) {
            var labels = new List<string>();
            var errors = new StringWriter();
            var stderr = Console.Error;
            // Stderr is redirected so engine error logs become a string the test can assert empty;
            // the finally restores it even when a frame throws.
            Console.SetError(errors);
            try {
                SceneManager.LoadSceneAsync(Program.FirstScene);
                for (var i = 0; i < frames; i++) {
                    EngineLoop.RunFrame();
                    // Only new label texts are kept, so a count above two means at least three
                    // distinct progress texts appeared before the bar went away.
                    if (Program.Bar != null && !labels.Contains(Program.Bar.label.text))
                        labels.Add(Program.Bar.label.text);
                }
            }
            finally {
                Console.SetError(stderr);
            }
            return (labels, errors.ToString());
        }

        private SaveBox ReadProfile() {
            var box = new SaveBox();
            // The 4 and 5 match the theory below, where profiles written at 3 or 6 must not read
            // back.
            Assert.Equal(SaveBox.DownloadResult.Okay, box.Download(new BinaryFileSaveProvider(ProfilePath), 4, 5));
            return box;
        }

        [Fact]
        public void Start_LoadsTheMainSceneWhileTheBarFollowsAndRunsTheMenu() {
            var (labels, errors) = Run();

            Assert.Equal("Loading 0 %", labels[0]);
            Assert.True(labels.Count > 2, string.Join(", ", labels));
            Assert.True(Program.Bar == null, "the first scene is unloaded");
            Assert.Equal(Game.State.Menu, Game.Instance.CurrentState);
            Assert.NotNull(WorldManager.Instance);
            Assert.Equal("", errors);
        }

        [Fact]
        public void Profile_IsCreatedOnTheFirstRunAndHandedBackOnTheNext() {
            Run();
            var box = ReadProfile();
            Assert.NotNull(box.GetBlobFor("ST"));
            Assert.Equal(SlotManager.SlotState.Empty, box.GetBlobFor("SL").GetEnum<SlotManager.SlotState>("S0"));

            // A known timestamp is written into slot 0 and saved; the second start must hand it to
            // SlotManager.
            box.GetBlobFor("SL").longs["T0"] = 12345;
            box.Upload(new BinaryFileSaveProvider(ProfilePath), 5);
            EngineLoop.Reset();
            Run();

            Assert.Equal(12345, SlotManager.Instance.slots[0].Timestamp);
        }

        [Fact]
        public void Report_SaysProfileReadOnlyOnceTheGameStartedAndReadIt() {
            Run();
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try {
                EngineLoop.Reset();
                // Three frames are too few for the game to start, so this run reports the profile
                // unread; ten frames are enough.
                Program.Main(new[] { "3" });
                EngineLoop.Reset();
                Program.Main(new[] { "10" });
            }
            finally {
                Console.SetOut(stdout);
            }

            // TrimEnd drops any carriage return left from splitting on newline only.
            var report = output.ToString().Split('\n').Where(l => l.StartsWith("profile")).ToArray();
            Assert.Equal(new[] { "profile not read: the game did not start", "profile read: " + ProfilePath }, report.Select(l => l.TrimEnd()));
        }

        [Theory]
        [InlineData(0)] // not a profile file at all
        [InlineData(3)] // older than the oldest profile version read
        [InlineData(6)] // newer than this game writes
        public void Profile_UnreadableTooOldOrTooNew_IsReplacedByNewData(int version) {
            // Version 0 stands for a file that is plain text rather than a saved profile.
            if (version == 0) {
                File.WriteAllText(ProfilePath, "not a profile");
            }
            else {
                var old = new SaveBox();
                old.AppendBlob("SL", new SaveBlob(5));
                old.Upload(new BinaryFileSaveProvider(ProfilePath), version);
            }

            Run();

            Assert.Equal(SlotManager.SlotState.Empty, SlotManager.Instance.slots[0].State);
            // The rejected file has been overwritten with fresh data, not just ignored in memory.
            Assert.Equal(SlotManager.SlotState.Empty, ReadProfile().GetBlobFor("SL").GetEnum<SlotManager.SlotState>("S0"));
        }
    }
}
