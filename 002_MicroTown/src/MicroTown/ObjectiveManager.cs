/*
 * Re-checks the world's objective requirement each time a building is added or changes state, and
 * raises OnCompletion when the requirement is met. A sandbox objective starts with no objective
 * and is never checked.
 */
using System;
using JetBrains.Annotations;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class ObjectiveManager
    {
        public event Action OnCompletion;
        
        [Save] private World _owner;
        [SavedBeforeAs("_objective"), SaveExternal] public ObjectiveDefinition Objective { get; private set; }
        [Save, SavedBeforeAs("_state")] public State CurrentState { get; private set; }

        public ObjectiveManager(World owner, [NotNull] ObjectiveDefinition objective)
        {
            _owner = owner;
            Objective = objective;
            owner.Buildings.BuildingAdded += OnBuildingAdded;
            owner.Buildings.BuildingStateChanged += OnBuildingStateChanged;

            // Every designation other than Sandbox starts pending.
            CurrentState = Objective.designation == ObjectiveDefinition.Designation.Sandbox ? State.NoObjective : State.Pending;
        }
        
        [LoadConstructor]
        private ObjectiveManager()
        {
        }
        
        private void OnBuildingAdded(Building building)
        {
            CheckForChanges();
        }
        
        private void OnBuildingStateChanged(Building building)
        {
            CheckForChanges();
        }

        private void CheckForChanges()
        {
            // Only a pending objective is checked, and completion leaves the pending state, so
            // OnCompletion fires at most once.
            if (CurrentState != State.Pending)
            {
                return;
            }
            
            switch (Objective.requirement.requirement)
            {
                case ObjectiveDefinition.ObjectiveRequirement.Requirement.None:
                {
                    // A None requirement leaves the objective pending.
                    break;
                }
                case ObjectiveDefinition.ObjectiveRequirement.Requirement.HaveBulding:
                {
                    // The objective completes once any building of the required definition is in
                    // the Ready state.
                    if (_owner.Buildings.Any(Objective.requirement.building, BaseBuilding.State.Ready))
                    {
                        CompleteObjective();
                    }

                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void CompleteObjective()
        {
            CurrentState = State.Complete;
            OnCompletion?.Invoke();
        }
        
        
        public enum State
        {
            NoObjective, Pending, Complete, Failed
        }
    }
}
