/*
 * Game system that stores itself in a static Instance when Initialize runs. It also supplies a
 * culture-independent number format and the base folder for save files. All of its lifecycle hooks
 * other than Initialize are empty.
 */
using System.Globalization;
using UnityEngine;
using IFormatProvider = System.IFormatProvider;

namespace MicroTown {
    public class ApplicationManager : GameSystem {
        public static ApplicationManager Instance { get; private set; }
        /// <summary>
        /// A fixed "." decimal separator makes floats format and parse the same way under any user
        /// culture, so 1.5 is written as "1.5" and never as "1,5".
        /// </summary>
        public IFormatProvider FloatStringFormat { get; } = new NumberFormatInfo { NumberDecimalSeparator = "." };

        public override void Initialize() {
            // Instance stays null until the system list calls Initialize, so other code must not
            // read it earlier.
            Instance = this;
        }

        public override void GameStarted() { }

        public override void WorldStarted(World world) { }

        public override void AlwaysUpdate(float deltaTime) { }

        public override void SystemUpdate(float deltaTime) { }

        public override void GameplayUpdate(float deltaTime) { }

        public override void GameplayPaused() { }

        public override void GameplayPausedUpdate(float deltaTime) { }

        public override void GameplayResumed() { }

        public override void WorldDismantling() { }

        public string GetSaveBasePath() {
            // This is Unity's per-user writable folder, which keeps its contents between runs of
            // the game.
            return Application.persistentDataPath;
        }
    }
}
