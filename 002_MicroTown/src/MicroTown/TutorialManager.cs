/*
 * Drives the tutorial: steps from the definition set become active once all their prerequisite
 * steps are completed, and active steps complete once all their conditions pass. Checks run about
 * once a second while the state is Active, on every added building, and when a manual step is
 * confirmed. Completing a final step moves the state to Completed, which stops the timed checks,
 * and any change to the step lists raises TutorialsChanged once per check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickPanel;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class TutorialManager
    {
        public enum State
        {
            Disabled,
            Active,
            Completed
        }

        [Saveable]
        public class ActiveStep
        {
            [SaveExternal]
            public TutorialDefinition definition;

            public ActiveStep(TutorialDefinition definition)
            {
                this.definition = definition;
            }

            [LoadConstructor]
            private ActiveStep()
            { }
        }

        [Saveable]
        public class CompletedStep
        {
            [SaveExternal]
            public TutorialDefinition definition;

            public CompletedStep(TutorialDefinition definition)
            {
                this.definition = definition;
            }

            [LoadConstructor]
            private CompletedStep()
            { }
        }

        [Save]
        private World _owner;

        /// <summary>
        /// Counts down to the next timed check.
        /// </summary>
        [Save]
        private float _updateTimer;

        public event Action TutorialsChanged;

        [Save]
        public TutorialAmount Amount { get; private set; }

        [Save]
        public State CurrentState { get; private set; }

        [Save]
        public List<ActiveStep> ActiveSteps { get; private set; }

        [Save]
        public List<CompletedStep> CompletedSteps { get; private set; }

        public TutorialManager([NotNull] World owner, TutorialAmount amount)
        {
            _owner = owner;
            Amount = amount;

            // A disabled tutorial gets no step lists and no building subscription.
            if (amount != TutorialAmount.Disabled)
            {
                CurrentState = State.Active;
                ActiveSteps = new List<ActiveStep>();
                CompletedSteps = new List<CompletedStep>();

                _owner.Buildings.BuildingAdded += OnBuildingAdded;
            }
            else
            {
                CurrentState = State.Disabled;
            }
        }

        [LoadConstructor]
        private TutorialManager()
        {
        }

        public void ManagedUpdate(float deltaTime)
        {
            if (CurrentState != State.Active)
                return;

            // Adding 1 instead of resetting keeps the overshoot: a timer of 0.1 after a 0.3 frame
            // becomes -0.2, then 0.8.
            _updateTimer -= deltaTime;
            if (_updateTimer <= 0)
            {
                _updateTimer += 1;
                RecheckTutorials(false);
            }
        }

        public void CompleteActiveManualStep()
        {
            // Only this path passes manual = true, which ManualCompletion conditions need.
            RecheckTutorials(true);
        }

        private void OnBuildingAdded(Building building)
        {
            RecheckTutorials(false);
        }

        private void RecheckTutorials(bool manual)
        {
            var allDefinitions = DefinitionManager.Instance.tutorialDefinitions.definitions;

            var changed = false;

            // Completing steps first lets steps finished here unlock the steps that follow them in
            // the same pass.
            for (var i = 0; i < ActiveSteps.Count; i++)
            {
                if (CompletionConditionsPass(ActiveSteps[i].definition, manual))
                {
                    // The loop keeps going after a final step, so other steps can still complete
                    // in this pass.
                    if (ActiveSteps[i].definition.final)
                        CurrentState = State.Completed;

                    CompletedSteps.Add(new CompletedStep(ActiveSteps[i].definition));

                    ActiveSteps.Remove(ActiveSteps[i]);
                    // Stepping back after the removal keeps the next step, which now sits at index
                    // i, from being skipped.
                    i--;

                    changed = true;
                }
            }

            foreach (var definition in allDefinitions)
            {
                // A definition is activated at most once: not while it is active and not after it
                // is completed. One with no prerequisites becomes active on the first check.
                if (ActiveSteps.All(s => s.definition != definition) &&
                    CompletedSteps.All(s => s.definition != definition) &&
                    ActivationConditionsPass(definition))
                {
                    ActiveSteps.Add(new ActiveStep(definition));
                    changed = true;
                }
            }

            if (changed)
                TutorialsChanged?.Invoke();
        }

        private bool ActivationConditionsPass(TutorialDefinition definition)
        {
            return definition.prerequisiteSteps.All(rs => CompletedSteps.Any(cs => cs.definition == rs));
        }

        private bool CompletionConditionsPass(TutorialDefinition definition, bool manual)
        {
            // An empty condition list passes, so such a step completes on the check after it
            // becomes active.
            foreach (var condition in definition.conditions)
            {
                if (!ConditionPasses(manual, condition))
                    return false;
            }

            return true;
        }

        private bool ConditionPasses(bool manual, TutorialDefinition.ConditionEntry condition)
        {
            switch (condition.condition)
            {
                case TutorialDefinition.ConditionEntry.Condition.HaveBuildingAnyState:
                    return _owner.Buildings.GetCount(condition.building) >= condition.value;

                case TutorialDefinition.ConditionEntry.Condition.ManualCompletion:
                    return manual;

                case TutorialDefinition.ConditionEntry.Condition.HaveBuildingBuilt:
                    return _owner.Buildings.GetCount(condition.building, BaseBuilding.State.Ready) >=
                           condition.value;

                case TutorialDefinition.ConditionEntry.Condition.HaveWorkerSlots:
                    // Only the first building of that kind is looked at; with no such building the
                    // condition fails.
                    return _owner.Buildings.GetFirst(condition.building)?.IsSlotEnabled(condition.value) ?? false;

                case TutorialDefinition.ConditionEntry.Condition.HaveKnowledge:
                    return _owner.KnowledgeAmount >= condition.value;

                case TutorialDefinition.ConditionEntry.Condition.HaveTech:
                    return _owner.TechManager.IsTechUnlocked(condition.tech);

                case TutorialDefinition.ConditionEntry.Condition.TechPanelOpened:
                    return PanelManager.Instance.IsPanelOpen<TechPanel>();

                case TutorialDefinition.ConditionEntry.Condition.TechPanelClosed:
                    return !PanelManager.Instance.IsPanelOpen<TechPanel>();

                default:
                    // A condition value outside the handled cases throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
