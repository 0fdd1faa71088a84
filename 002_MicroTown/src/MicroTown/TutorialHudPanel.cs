/*
 * Shows the active tutorial steps and points an arrow at the matching element on screen. Refresh
 * rebuilds the pooled step displays on opening, when the tutorial manager reports a change, or
 * when gameplay options change. RefreshArrow runs every frame: it scans the active steps in order,
 * and each step's arrow entries in order, and shows the arrow at the first registered target that
 * matches. Targets add and remove themselves through the static list as they are enabled and
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class TutorialHudPanel : HudPanel
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public TutorialDisplay tutorialDisplayTemplate;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TutorialArrow tutorialArrow;

        /// <summary>
        /// Pool that starts with three displays. Clear and GetObject reuse them across refreshes.
        /// </summary>
        private ElementPool<TutorialDisplay> _tutorialDisplays;

        private bool? _lastBrief;

        /// <summary>
        /// Static, so targets can register while no panel is open. One list serves every instance.
        /// </summary>
        private static readonly List<TutorialArrowTarget> _arrowTargets = new List<TutorialArrowTarget>();

        public override void Initialized()
        {
            tutorialArrow.Initialize();
            _tutorialDisplays = new ElementPool<TutorialDisplay>(tutorialDisplayTemplate, 3);
        }

        public override void ManagedUpdate(float deltaTime)
        {
            _tutorialDisplays.ManagedUpdate(deltaTime);
            RefreshArrow();
        }

        protected override void Opening()
        {
            tutorialArrow.Clear();
            // Subscribed while the panel is open. Closing removes it.
            WorldManager.Instance.World.TutorialManager.TutorialsChanged += OnTutorialsChanged;

            Refresh();
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
            WorldManager.Instance.World.TutorialManager.TutorialsChanged -= OnTutorialsChanged;
        }

        protected override void Closed()
        {
        }

        public override void GameplayInitialize(World world)
        {
        }

        public override void GameplayOptionsChanged()
        {
            Refresh();
        }

        private void OnTutorialsChanged()
        {
            Refresh();
        }

        private void Refresh()
        {
            // Cleared before the state check, so an inactive tutorial leaves no displays.
            _tutorialDisplays.Clear();

            TutorialManager tm = WorldManager.Instance.World.TutorialManager;
            if (tm.CurrentState != TutorialManager.State.Active)
            {
                return;
            }

            if (tm.ActiveSteps.Count > 0)
            {
                for (int i = 0; i < tm.ActiveSteps.Count; i++)
                {
                    TutorialManager.ActiveStep activeStep = tm.ActiveSteps[i];
                    _tutorialDisplays.GetObject().Display(tm, activeStep.definition);
                }
            }

            // Updates the arrow now instead of waiting for the next frame.
            RefreshArrow();
        }

        private void RefreshArrow()
        {
            TutorialManager tm = WorldManager.Instance.World.TutorialManager;
            // When the tutorial is not active the arrow is cleared.
            if (tm.CurrentState != TutorialManager.State.Active)
            {
                tutorialArrow.Clear();
                return;
            }

            if (tm.ActiveSteps.Count > 0)
            {
                bool targetFound = false;
                // The loop stops at the first step that yields a target, so earlier steps take
                // priority.
                for (int i = 0; i < tm.ActiveSteps.Count && !targetFound; i++)
                {
                    TutorialManager.ActiveStep step = tm.ActiveSteps[i];
                    foreach (TutorialDefinition.ArrowEntry entry in step.definition.arrowEntries)
                    {
                        // A match needs the same designation. A null building or tech, or an index
                        // of 0, in the entry accepts any value. For example, index 2 selects only
                        // a target whose Index is 2, while index 0 takes the first match in
                        // registration order.
                        TutorialArrowTarget target =
                            _arrowTargets.FirstOrDefault(t =>
                                t.designation == entry.designation &&
                                (entry.buildingDefinition == null || t.BuildingDefinition == entry.buildingDefinition) &&
                                (entry.techDefinition == null || t.TechDefinition == entry.techDefinition) &&
                                (entry.index == 0 || t.Index == entry.index));

                        if (target != null)
                        {
                            tutorialArrow.Display(target);
                            targetFound = true;
                            break;
                        }
                    }
                }

                // No registered target matched any entry (for example, the element is disabled),
                // so the arrow hides.
                if (!targetFound)
                {
                    tutorialArrow.Clear();
                }
            }

            else
            {
                tutorialArrow.Clear();
            }
        }

        public static void AddTarget(TutorialArrowTarget target)
        {
            _arrowTargets.Add(target);
        }

        public static void RemoveTarget(TutorialArrowTarget target)
        {
            _arrowTargets.Remove(target);
        }
    }
}
