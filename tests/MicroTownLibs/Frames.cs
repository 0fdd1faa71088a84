using System;
using UnityEngine;

namespace Tests.MicroTownLibs {
    // Runs engine frames, calling an action from a component's Update in each, the way the game
    // drives its systems from Game.Update.
    public static class Frames {
        private class Driver : MonoBehaviour {
            public Action onUpdate;
            private void Update() => onUpdate?.Invoke();
        }

        public static void Run(float deltaTime, int count, Action onUpdate = null) {
            var driver = new GameObject("driver").AddComponent<Driver>();
            driver.onUpdate = onUpdate;
            for (var i = 0; i < count; i++) {
                EngineLoop.RunFrame(deltaTime);
            }
            UnityEngine.Object.DestroyImmediate(driver.gameObject);
        }
    }
}
