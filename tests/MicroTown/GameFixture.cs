using System;
using System.IO;
using MicroTown;
using UnityEngine;

namespace Tests.MicroTownGame {
    // Each test gets a fresh engine and its own persistentDataPath, where the game writes Profile.sav.
    public abstract class GameFixture : IDisposable {
        private const string DataPathVariable = "UNITY_PERSISTENT_DATA_PATH";
        private readonly string _oldDataPath = Environment.GetEnvironmentVariable(DataPathVariable);
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "microtown-game-" + Guid.NewGuid().ToString("N"));
        protected string ProfilePath => Path.Combine(DataPath, "Profile.sav");

        protected GameFixture() {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable(DataPathVariable, DataPath);
            EngineLoop.Reset();
        }

        public void Dispose() {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable(DataPathVariable, _oldDataPath);
            Directory.Delete(DataPath, true);
        }

        // As in "Main scene": Game with the systems as its children, woken once they all exist.
        protected static Game StartGame(params Type[] systems) {
            var root = new GameObject("Game");
            root.SetActive(false);
            var game = root.AddComponent<Game>();
            foreach (var system in systems) {
                new GameObject(system.Name, system).transform.SetParent(root.transform);
            }
            root.SetActive(true);
            return game;
        }

        protected static T Add<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
