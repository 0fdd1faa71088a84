/*
 * Declares the callbacks Game calls on every child system: Initialize and GameStarted once in
 * Awake, WorldStarted and WorldDismantling around each world, AlwaysUpdate every frame plus one
 * state-specific update, and GameplayPaused or GameplayResumed after each state change.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
    public abstract class GameSystem : MonoBehaviour
    {
        public abstract void Initialize();
        public abstract void GameStarted();
        public abstract void WorldStarted([NotNull] World world);

        public abstract void AlwaysUpdate(float deltaTime);
        public abstract void SystemUpdate(float deltaTime);
        public abstract void GameplayUpdate(float deltaTime);
        public abstract void GameplayPaused();
        public abstract void GameplayPausedUpdate(float deltaTime);
        public abstract void GameplayResumed();
        public abstract void WorldDismantling();
    }
}
