/*
 * Gives a building an optional happiness tracker and passes the tracker's changes on through the
 * building's own HappinessChanged event. The tracker is picked once in the constructor from the
 * definition's production mode. The building's ManagedUpdate passes elapsed time to the tracker.
 * SetAuxiliaryHappiness and HappinessIncreasedFromOperation change the amount from outside or from
 * subclasses. Three nested trackers share one base: an allocated one that grows with each
 * operation and decays on a timer, an auxiliarized one that is only set from outside, and a
 * constant one fixed at capacity. Each tracker throws InvalidOperationException for the calls its
 * mode does not support.
 */
using System;
using JetBrains.Annotations;
using QuickSaver;
using UnityEngine;
using QuickCoord;
using Sirenix.OdinInspector;
using Debug = UnityEngine.Debug;
using Random = System.Random;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;

namespace MicroTown
{
    [Saveable]
    public abstract class HappinessProviderBuilding : BaseBuilding
    {
        [Save] public event Action HappinessChanged;

        /// <summary>
        /// This stays null when the definition does not produce happiness. ManagedUpdate checks for
        /// null, but the two properties and the two amount-changing methods read it directly.
        /// </summary>
        [Save] [CanBeNull] private HappinessTracker _happinessTracker;

        /// <summary>
        /// Both properties read straight from the tracker, so they are only valid on buildings
        /// whose definition produces happiness.
        /// </summary>
        public int HappinessAmount => _happinessTracker.Amount;
        public float HappinessTime => _happinessTracker.Timer;
        
        protected HappinessProviderBuilding([NotNull] World owner, [NotNull] BuildingDefinition definition, Coord coord, State state) : base(owner, definition, coord, state)
        {
            if (definition.producesHappiness)
            {
                // With producesHappiness set, the mode must be one of the three tracked modes.
                // None or any unknown value throws, so such a definition fails when the building
                // is constructed.
                switch (definition.happinessProduction)
                {
                    case BuildingDefinition.HappinessProduction.Allocated:
                    {
                        _happinessTracker = new AllocatedHappinessTracker(definition.happinessDuration, definition.happinessCapacity);   
                        break;
                    }
                    case BuildingDefinition.HappinessProduction.Auxiliarized:
                    {
                        _happinessTracker = new AuxiliarizedHappinessTracker(definition.happinessCapacity);
                        break;
                    }
                    case BuildingDefinition.HappinessProduction.Constant:
                    {
                        _happinessTracker = new ConstantHappinessTracker(definition.happinessCapacity);
                        break;
                    }
                    case BuildingDefinition.HappinessProduction.None:
                    default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }

                // This subscription is the only link from the tracker's event to the building's
                // event.
                _happinessTracker.HappinessChanged += OnHappinessChanged;
            }
        }

        [LoadConstructor]
        protected HappinessProviderBuilding()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
            base.ManagedUpdate(deltaTime);
            _happinessTracker?.ManagedUpdate(deltaTime);
        }

        /// <summary>
        /// Only the auxiliarized tracker accepts Set; the allocated and constant trackers throw
        /// InvalidOperationException.
        /// </summary>
        public void SetAuxiliaryHappiness(int amount)
        {
            _happinessTracker.Set(amount);
        }
        
        /// <summary>
        /// Only the allocated tracker supports Increase; the other two throw
        /// InvalidOperationException.
        /// </summary>
        protected void HappinessIncreasedFromOperation()
        {
            _happinessTracker.Increase();
        }

        private void OnHappinessChanged()
        {
            HappinessChanged?.Invoke();   
        }
        
        [Saveable]
        private class AuxiliarizedHappinessTracker : HappinessTracker
        {
            [Save] private int _maxAmount;
        
            public AuxiliarizedHappinessTracker(int maxAmount) : base(false)
            {
                _maxAmount = maxAmount;
            }

            [LoadConstructor]
            private AuxiliarizedHappinessTracker()
            {
            }
        
            public override void ManagedUpdate(float deltaTime)
            {
            }

            public override void Increase()
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Assigns the value as given and raises no change event.
            /// </summary>
            public override void Set(int newAmount)
            {
                Amount = newAmount;
            }
        }
        
        [Saveable]
        private class ConstantHappinessTracker : HappinessTracker
        {
            public ConstantHappinessTracker(int maxAmount) : base(false)
            {
                // The amount is fixed at capacity here, and no method of this tracker changes it
                // afterwards.
                Amount = maxAmount;
            }
        
            [LoadConstructor]
            private ConstantHappinessTracker()
            {
            }

            public override void ManagedUpdate(float deltaTime)
            {
            }

            public override void Increase()
            {
                throw new InvalidOperationException();
            }

            public override void Set(int newAmount)
            {
                throw new InvalidOperationException();
            }
        }
        
        [Saveable]
        private class AllocatedHappinessTracker : HappinessTracker
        {
            [Save] private float _duration;
            [Save] private int _maxAmount;
        
            public AllocatedHappinessTracker(float duration, int maxAmount) : base(false)
            {
                _duration = duration;
                _maxAmount = maxAmount;
                // ManagedUpdate does not touch Timer while Amount is zero; the first Increase
                // replaces this 1 with _duration.
                Timer = 1;
            }

            [LoadConstructor]
            private AllocatedHappinessTracker()
            {
            }

            /// <summary>
            /// Timer counts down only while some happiness is held. When it drops below zero, one
            /// unit is lost. If units remain, the overshoot carries over: with duration 10, a Timer
            /// of -0.5 becomes 9.5. At zero, Timer is pinned to 0, so HappinessTime reads 0.
            /// </summary>
            public override void ManagedUpdate(float deltaTime)
            {
                if (Amount > 0)
                {
                    Timer -= deltaTime;
                    if (Timer < 0)
                    {
                        Amount--;
                        if (Amount == 0)
                        {
                            Timer = 0;
                        }
                        else
                        {
                            Timer += _duration;
                        }

                        InvokeChangedEvent();
                    }
                }
            }

            /// <summary>
            /// From zero, the first unit starts a full period. Below _maxAmount, a unit is added
            /// without touching the running timer. At capacity, no unit is added but the timer
            /// restarts. Example with duration 10 and max 3: three calls give Amount 3 and Timer
            /// 10, and a fourth call at Timer 4 puts it back to 10.
            /// </summary>
            public override void Increase()
            {
                if (Amount == 0)
                {
                    Amount = 1;
                    Timer = _duration;
                    InvokeChangedEvent();
                }
                else if (Amount < _maxAmount)
                {
                    Amount += 1;
                    InvokeChangedEvent();
                }
                else
                {
                    Timer = _duration;
                }
            }

            public override void Set(int newAmount)
            {
                throw new InvalidOperationException();
            }
        }

        [Saveable]
        private abstract class HappinessTracker
        {
            [Save] public int Amount { get; protected set; }
            [Save] public float Timer { get; protected set; }
            
            public abstract void ManagedUpdate(float deltaTime);
            public abstract void Increase();
            public abstract void Set(int newAmount);

            [Save] public event Action HappinessChanged;
            
            protected HappinessTracker(bool a)
            {
            }

            [LoadConstructor]
            protected HappinessTracker()
            {
            }

            protected void InvokeChangedEvent()
            {
                // There is no null check here, so the building constructor's subscription must
                // already be in place.
                HappinessChanged.Invoke();
            }
        }
    }
}
