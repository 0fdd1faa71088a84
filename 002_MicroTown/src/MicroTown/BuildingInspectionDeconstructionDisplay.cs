/*
 * Shows the deconstruction panel of the building inspection HUD: a progress bar, one row per
 * reclaimable construction material, and two toggle buttons for deconstruction priority.
 * Initialize must run first, because it builds the material rows and hooks up the tooltip
 * callbacks that Display and the click handlers rely on. Display caches the building in _building,
 * which the click handlers and the tooltip texts read. It hides the whole panel unless that
 * building is being deconstructed. Clicks change the priority on the building and refresh the
 * button sprites immediately.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class BuildingInspectionDeconstructionDisplay : MonoBehaviour
    {
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public BuildingDeconstructionMaterialDisplay materialDisplayTemplate;

        /// <summary>
        /// Fixed number of material rows and so the most materials the panel can show; a building
        /// with more reclaimable materials than this would index past the row list in Display.
        /// </summary>
        [ValidatePositive]
        public int materialDisplayCount;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ButtonSpriteSwapper highPriorityButtonSpriteSwapper;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public CallbackTooltipProvider highPriorityButtonTooltip;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ButtonSpriteSwapper highestPriorityButtonSpriteSwapper;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public CallbackTooltipProvider highestPriorityButtonTooltip;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ProgressBar progressBar;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public CallbackTooltipProvider progressBarTooltip;

        private BuildingHudInspection _owner;
        /// <summary>
        /// Building last passed to Display, or null after Clear; the click handlers and tooltip
        /// callbacks dereference it, so they assume Display ran with a building first.
        /// </summary>
        private Building _building;
        private System.Collections.Generic.List<BuildingDeconstructionMaterialDisplay> _materialDisplays;

        public void Initialize(BuildingHudInspection owner)
        {
            _owner = owner;
            
            // Clear runs before any rows exist, so here it only drops a previous building and
            // hides the panel until the first Display.
            Clear();

            _materialDisplays = materialDisplayTemplate.InstantiateMany(materialDisplayCount, true);
            foreach (var materialDisplay in _materialDisplays)
            {
                materialDisplay.Initialize(this);
            }
            
            // Tooltips get callbacks instead of fixed text, so captions and descriptions are built
            // when shown and reflect the building's priority and progress at that moment.
            highPriorityButtonTooltip.SetCallbacks(OnHighTooltipCaption, OnHighTooltipDescription);
            highestPriorityButtonTooltip.SetCallbacks(OnHighestTooltipCaption, OnHighestTooltipDescription);
            progressBarTooltip.SetCallbacks(OnProgressTooltipCaption, OnProgressTooltipDescription);
        }

        public void ManagedUpdate(float deltaTime)
        {
        }

        public void Display([NotNull] Building building)
        {
            _building = building;
            
            // Any other state hides the panel, but _building is still updated above.
            if (building.CurrentState == BaseBuilding.State.Deconstructing)
            {
                gameObject.SetActive(true);
                
                progressBar.fillAmount = building.BuildProgress.TotalProgress;

                var reclaimableMaterials = building.GetReclaimableConstructionMaterials();
                // Rows are filled in list order; for example, 2 materials with 4 rows fills rows 0
                // and 1, and the next loop clears rows 2 and 3 so entries from an earlier building
                // don't linger.
                for (var i = 0; i < reclaimableMaterials.Count; i++)
                {
                    var (itemDefinition, goal, current) = reclaimableMaterials[i];
                    _materialDisplays[i].Display(itemDefinition, goal, current);
                }
                for (var i = reclaimableMaterials.Count; i < _materialDisplays.Count; i++)
                {
                    _materialDisplays[i].Clear();
                }

                UpdatePriorityButtons();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void Clear()
        {
            _building = null;
            
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Highlights the button matching the current priority, and Normal leaves both plain; a
        /// priority value outside the three cases throws.
        /// </summary>
        private void UpdatePriorityButtons()
        {
            switch (_building.DeconstructionPriority)
            {
                case DeconstructionPriority.Normal:
                    highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    break;
                case DeconstructionPriority.High:
                    highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
                    highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    break;
                case DeconstructionPriority.Highest:
                    highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        [UsedImplicitly]
        public void HighPriorityClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            
            // Works as a toggle: clicking while already High returns to Normal, and from Normal or
            // Highest it sets High; sprites are refreshed right away rather than on the next
            // Display.
            if (_building.DeconstructionPriority == DeconstructionPriority.High)
            {
                _building.SetDeconstructionPriority(DeconstructionPriority.Normal);
            }
            else
            {
                _building.SetDeconstructionPriority(DeconstructionPriority.High);
            }

            UpdatePriorityButtons();
        }

        [UsedImplicitly]
        public void HighestPriorityClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            // Same toggle for Highest, so at most one of the two buttons is ever highlighted.
            if (_building.DeconstructionPriority == DeconstructionPriority.Highest)
            {
                _building.SetDeconstructionPriority(DeconstructionPriority.Normal);
            }
            else
            {
                _building.SetDeconstructionPriority(DeconstructionPriority.Highest);
            }

            UpdatePriorityButtons();
        }

        private string OnHighTooltipCaption() => "High priority";

        private string OnHighTooltipDescription()
        {
            return GetPriorityTooltipDescription(DeconstructionPriority.High, "high", false);
        }
        
        private string OnHighestTooltipCaption() => "Highest priority";
        
        private string OnHighestTooltipDescription()
        {
            return GetPriorityTooltipDescription(DeconstructionPriority.Highest, "highest", true);
        }

        /// <summary>
        /// Builds two paragraphs: the first depends on whether the building already has this
        /// priority (clicking then reverts to normal), the second describes builder behaviour, with
        /// workerCantLeave choosing between staying and possibly leaving; the joined text is passed
        /// through CodexManager.
        /// </summary>
        private string GetPriorityTooltipDescription(DeconstructionPriority priority, string priorityName, bool workerCantLeave)
        {
            var formatted = "";

            if (_building.DeconstructionPriority != priority)
            {
                formatted += "Click to change the priority for the deconstruction of this building to " + priorityName + ".";
            }
            else
            {
                formatted += "Click to change the priority back to normal for the deconstruction of this building.";
            }

            formatted += Environment.NewLine + Environment.NewLine;

            formatted += "Builders will choose this site over other lower priority sites.";

            if (workerCantLeave)
            {
                formatted += " The builder won't leave this site once arrived.";
            }
            else
            {
                formatted += " The builder may choose to work at other sites.";
            }

            return CodexManager.Instance.GetFormattedText(formatted, false);
        }

        private string OnProgressTooltipCaption() => "Construction progress";

        private string OnProgressTooltipDescription()
        {
            var formatted = "";

            // Percent and elapsed time are floored and required time is rounded up: TotalProgress
            // 0.456, TotalDuration 12.3 and ElapsedDuration 7.9 read "45 %", "13 sec" and "7 sec".
            formatted += "The deconstruction of this building is " + Mathf.FloorToInt(_building.BuildProgress.TotalProgress * 100f) + " % complete.";
            formatted += Environment.NewLine + Environment.NewLine;
            formatted += "* Required time: " + Mathf.CeilToInt(_building.BuildProgress.TotalDuration) + " sec";
            formatted += Environment.NewLine;
            formatted += "* Elapsed time: " + Mathf.FloorToInt(_building.BuildProgress.ElapsedDuration) + " sec";

            return CodexManager.Instance.GetFormattedText(formatted, false);
        }
    }
}
