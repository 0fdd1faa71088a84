/*
 * Pools particle effects by designation so they are reused instead of created anew. GetEffect
 * takes the newest pooled instance or creates one from DefinitionManager's prefab, and records it
 * as active. ReturnEffect moves it under the inactive container, puts it back in its pool and
 * drops it from the active list. AdjustEffectSpeed walks only that active list, setting each
 * particle system's simulation speed to the current game speed, so every GetEffect should be
 * matched by a ReturnEffect.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
    public class EffectManager : GameSystem
    {
        public static EffectManager Instance { get; private set; }

        /// <summary>
        /// Parent of all pooled effects; it is made inactive in Initialize, so anything under it is
        /// inactive in the hierarchy too.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull] public Transform container;

        /// <summary>
        /// One list per designation, holding effects not in use.
        /// </summary>
        private Dictionary<EffectPrefab.Designation, List<EffectPrefab>> _effectPool;
        /// <summary>
        /// Effects handed out and not yet returned; only these get speed changes.
        /// </summary>
        private List<EffectPrefab> _activeEffects = new List<EffectPrefab>();

        public override void Initialize()
        {
            Instance = this;
            container.gameObject.SetActive(false);

            _effectPool = new Dictionary<EffectPrefab.Designation, List<EffectPrefab>>();
            // One empty pool per designation except None, so looking up None throws
            // KeyNotFoundException.
            foreach (var value in (EffectPrefab.Designation[])Enum.GetValues(typeof(EffectPrefab.Designation)))
            {
                if (value == EffectPrefab.Designation.None) continue;
                _effectPool.Add(value, new List<EffectPrefab>());
            }
        }

        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
        }

        public override void AlwaysUpdate(float deltaTime)
        {
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
        }

        public override void GameplayPaused()
        {
        }

        public override void GameplayPausedUpdate(float deltaTime)
        {
        }

        public override void GameplayResumed()
        {
        }

        public override void WorldDismantling()
        {
        }

        [MustUseReturnValue]
        public EffectPrefab GetEffect(EffectPrefab.Designation designation)
        {
            // A designation without a pool entry throws KeyNotFoundException here.
            var pool = _effectPool[designation];
            if (pool.Count == 0)
            {
                // A new instance is not parented to the container; where it goes is up to the
                // caller.
                var newEffect = UnityEngine.Object.Instantiate(DefinitionManager.Instance.effectPrefabs.GetPrefab(designation));
                _activeEffects.Add(newEffect);
                return newEffect;
            }
            
            // Takes from the end of the list, so the most recently returned effect is reused first
            // and no elements shift.
            var lastEntry = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            _activeEffects.Add(lastEntry);
            return lastEntry;
        }

        public void ReturnEffect([NotNull] EffectPrefab effect)
        {
            // worldPositionStays is false, so the effect keeps its local transform under the
            // container.
            effect.transform.SetParent(container, false);
            _effectPool[effect.designation].Add(effect);
            _activeEffects.Remove(effect);
        }

        public void AdjustEffectSpeed()
        {
            // Effects taken later keep whatever speed they had until this runs again.
            var speed = WorldManager.Instance.GetCurrentGameSpeedValue();
            foreach (var effect in _activeEffects)
            {
                var main = effect.particleSystem.main;
                main.simulationSpeed = speed;
            }
        }
    }
}
