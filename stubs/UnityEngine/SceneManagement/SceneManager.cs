// Stand-in for Unity's engine (UnityEngine.SceneManagement.SceneManager), written from this game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads the scenes the host registered: a load's progress rises over three frames to 0.9,
    /// and on the next the previous scene's objects are destroyed, the new scene is built (its
    /// scripts get Awake and OnEnable once all its objects exist) and the operation completes.
    /// </summary>
    public static class SceneManager
    {
        private sealed class Load
        {
            public Action Build;
            public AsyncOperation Operation;
            public int Frames;
        }

        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<Load> Loads = new List<Load>();

        /// <summary>
        /// Says what the scene of that name holds: build creates its objects when it loads. (Not
        /// the engine's: scenes are assets there.)
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build ?? throw new ArgumentNullException(nameof(build));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (sceneName == null || !Scenes.TryGetValue(sceneName, out var build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            var operation = new AsyncOperation();
            Loads.Add(new Load { Build = build, Operation = operation });
            return operation;
        }

        // Loads run one after another, each advancing once per frame.
        internal static void AdvanceLoads()
        {
            if (Loads.Count == 0) return;
            var load = Loads[0];
            load.Frames++;
            if (load.Frames <= 3)
            {
                load.Operation.progress = Math.Min(0.9f, 0.3f * load.Frames);
                return;
            }
            Loads.RemoveAt(0);
            load.Operation.progress = 1f;
            foreach (var gameObject in EngineLoop.gameObjects.ToArray())
                if (!gameObject.destroyed && gameObject.transform.parent == null) EngineLoop.DestroyNow(gameObject);
            // As with a scene the engine loads, every object exists before the first Awake.
            EngineLoop.holdAwake = true;
            try
            {
                load.Build();
            }
            finally
            {
                EngineLoop.holdAwake = false;
            }
            foreach (var gameObject in EngineLoop.gameObjects.ToArray())
                if (!gameObject.destroyed && gameObject.transform.parent == null) EngineLoop.Activate(gameObject);
            load.Operation.Complete();
        }

        internal static void ResetLoads() => Loads.Clear();
    }
}
