/*
 * Steps through one animation entry by counting down the current step's time and advancing when it
 * runs out. SwitchAnimation picks the entry and restarts at step 0; ManagedUpdate advances steps,
 * raising EffectTriggered and playing sounds, then both refresh the cached sprite and offset and
 * raise SomethingChanged. ManagedUpdate reads the cached entry, so SwitchAnimation or OnLoaded
 * must run first.
 */
using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MicroTown
{
    
    [Saveable]
    public class QuickAnimator
    {
        [Save] public event Action SomethingChanged;

        [Save] public event Action<AnimationStep.EffectActuation> EffectTriggered;

        private AnimationSetup _setup;
        private AnimationEntry _currentEntry;

        [Save] private Entity _owner;

        public QuickAnimator([NotNull] AnimationSetup setup)
        {
            _setup = setup;
        }

        public QuickAnimator([NotNull] AnimationSetup setup, [NotNull] Entity owner)
        {
            _setup = setup;
            _owner = owner;
        }
        
        #region SAVE

        [LoadConstructor]
        private QuickAnimator() {}
        
        [OnLoaded]
        public void OnLoaded()
        {
            // The setup is not saved, so the owner must implement IAnimatorSetupProvider to supply
            // it again before the cached entry and sprite are rebuilt.
            _setup = ((IAnimatorSetupProvider)_owner).AnimationSetup;
            UpdateCachedValues();
        }

        #endregion

        [Save]
        public string CurrentAnimation { get; private set; }

        [Save]
        public int AnimationStep { get; private set; }

        [Save]
        public float AnimationTime { get; private set; }

        [NotNull]
        public Sprite CurrentSprite { get; private set; }

        public float CurrentItemCarryElevationOffset { get; private set; }

        public void ManagedUpdate(float deltaTime)
        {
            if (_currentEntry.steps.Count > 1)
            {
                // A non-looping animation holds its last step without consuming time, so
                // AnimationTime stops changing there.
                if (!_currentEntry.loop && AnimationStep == _currentEntry.steps.Count - 1)
                {
                    return;
                }
                
                AnimationTime -= deltaTime;
                
                // Looping lets one large deltaTime skip several steps, and adding durations to the
                // negative remainder keeps the overshoot: 0.05 left minus 0.2 gives -0.15, and a
                // 0.15 duration brings it to 0, ending the loop.
                while (AnimationTime < 0 && (_currentEntry.loop || AnimationStep < _currentEntry.steps.Count - 1))
                {
                    AnimationStep++;
                    if (AnimationStep >= _currentEntry.steps.Count)
                    {
                        AnimationStep = 0;
                    }

                    // AnimationStep is already advanced here, so GetDuration uses the newly
                    // entered step's delay and variation.
                    AnimationTime += GetDuration(_currentEntry);

                    var effectActuation = _currentEntry.steps[AnimationStep].effect;
                    if (effectActuation != MicroTown.AnimationStep.EffectActuation.NoEffect)
                    {
                        EffectTriggered?.Invoke(effectActuation);
                    }

                    // Sounds need the owner's position, so an animator built without an owner
                    // plays none.
                    if (_owner != null)
                    {
                        var sound = _currentEntry.steps[AnimationStep].sound;
                        if (sound != SoundEffect.None)
                        {
                            SoundManager.Instance.PlaySoundEffect(sound, _owner.Coord);
                        }
                    }
                }

                UpdateCachedValues();
                SomethingChanged?.Invoke();
            }

        }


        public void SwitchAnimation(string newAnimation)
        {
            if (CurrentAnimation == newAnimation)
            {
                return;
            }

            CurrentAnimation = newAnimation;
            // The step is reset before GetDuration and UpdateCachedValues because both index steps
            // by AnimationStep, which could lie past the end of the new entry.
            AnimationStep = 0;

            var entry = _setup.GetAnimation(CurrentAnimation);

            if (entry.steps.Count > 1)
            {
                AnimationTime = GetDuration(entry);
            }
            
            UpdateCachedValues();
            SomethingChanged?.Invoke();
        }
        
        private void UpdateCachedValues()
        {
            _currentEntry = _setup.GetAnimation(CurrentAnimation);
            CurrentSprite = _currentEntry.steps[AnimationStep].sprite;
            CurrentItemCarryElevationOffset = _currentEntry.steps[AnimationStep].itemCarryElevationOffset;
        }

        private float GetDuration(AnimationEntry animationEntry)
        {
            // Duration is (period + delay + a random value within plus or minus variation) divided
            // by speed; for period 0.2, delay 0.1, variation 0 and speed 2 this gives 0.15.
            return (animationEntry.period + (animationEntry.steps[AnimationStep].delay +
                                             Random.Range(-animationEntry.steps[AnimationStep].variation,
                                                 animationEntry.steps[AnimationStep].variation)))
                   / animationEntry.speed;
        }
    }
}
