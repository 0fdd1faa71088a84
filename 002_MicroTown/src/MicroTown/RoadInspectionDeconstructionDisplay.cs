using System;
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
    /// <summary>
    /// Component that reports the deconstruction progress details for a road.
    /// </summary>
    public class RoadInspectionDeconstructionDisplay : MonoBehaviour
    {
        /// <summary>
        /// Road construction material display to use.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RoadDeconstructionMaterialDisplay materialDisplayTemplate;

        /// <summary>
        /// Number of material displays to show.
        /// </summary>
        [OdinExtraAttributes.ValidatePositive]
        public int materialDisplayCount;
        
        /// <summary>
        /// Container for when there are no material displays to show.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RectTransform materialNoneReclaimableContainer;

        /// <summary>
        /// Button to increase the priority.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public ButtonSpriteSwapper highPriorityButtonSpriteSwapper;

        /// <summary>
        /// Tooltip attached to the high priority button.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public CallbackTooltipProvider highPriorityButtonTooltip;

        /// <summary>
        /// Button to increase the priority.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public ButtonSpriteSwapper highestPriorityButtonSpriteSwapper;

        /// <summary>
        /// Tooltip attached to the highest priority button.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public CallbackTooltipProvider highestPriorityButtonTooltip;

        /// <summary>
        /// Progress bar of the deconstruction.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public ProgressBar progressBar;

        /// <summary>
        /// Tooltip attached to the progress bar.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public CallbackTooltipProvider progressBarTooltip;

        /// <summary>
        /// Container for upgrade info.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RectTransform upgradeInfo;

        /// <summary>
        /// Icon display for the pending upgrade target.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public EntityIconDisplay upgradeRoadIcon;

        /// <summary>
        /// Tooltip attached to the upgrade icon.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public CallbackTooltipProvider upgradeTooltip;

        private RoadHudInspection _owner;
        private Road _road;
        private System.Collections.Generic.List<RoadDeconstructionMaterialDisplay> _materialDisplays;

        #region Public functions

        /// <summary>
        /// Initializes the display.
        /// </summary>
        /// <param name="owner">The owner of this display.</param>
        public void Initialize(RoadHudInspection owner)
        {
            // The owner is stored for the material displays, which receive this display in their
            // own Initialize call.
            _owner = owner;
            // Clearing first leaves the display hidden with no road until Display is called with a
            // road being deconstructed.
            Clear();
            // The pool is fixed at materialDisplayCount; Display indexes it by material position,
            // so more reclaimable materials than this throws an index error.
            _materialDisplays = UGUIExtensions.InstantiateMany<RoadDeconstructionMaterialDisplay>(materialDisplayTemplate, materialDisplayCount, true);
            foreach (var materialDisplay in _materialDisplays)
                materialDisplay.Initialize(this);
            highPriorityButtonTooltip.SetCallbacks(OnHighTooltipCaption, OnHighTooltipDescription);
            highestPriorityButtonTooltip.SetCallbacks(OnHighestTooltipCaption, OnHighestTooltipDescription);
            progressBarTooltip.SetCallbacks(OnProgressTooltipCaption, OnProgressTooltipDescription);
            // The upgrade tooltip callbacks read _road.UpgradeTarget when shown, so they rely on
            // upgradeInfo being hidden whenever there is no target.
            upgradeTooltip.SetCallbacks(OnUpgradeTooltipCaption, OnUpgradeTooltipDescription);
        }

        /// <summary>
        /// An update function performed during the game's Update cycle.
        /// </summary>
        /// <param name="deltaTime">Simulation time passed since the last managed update call.</param>
        public void ManagedUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// Displays the specified road.
        /// </summary>
        /// <param name="road">The road to show the information of.</param>
        public void Display(Road road)
        {
            // The road is kept even when the display hides, so click handlers and tooltip
            // callbacks use the last road passed in.
            _road = road;

            // This display only applies while the road is being taken apart; any other state hides
            // the whole object.
            if (road.CurrentState == BaseRoad.State.Deconstructing)
            {
                gameObject.SetActive(true);

                // Update progress.
                progressBar.fillAmount = road.BuildProgress.TotalProgress;

                // The choice between listing materials and showing the none-reclaimable container
                // depends on the road's construction cost, not on the length of the reclaimable
                // list.
                if (road.RoadDefinition.constructionCost != ConstructionCosts.ConstructionCost.None)
                {
                    UGUIExtensions.Hide(materialNoneReclaimableContainer);

                    // Reclaimable materials.
                    var materials = road.GetReclaimableConstructionMaterials();

                    for (var i = 0; i < materials.Count; i++)
                    {
                        // Reclaimable entries carry only item, total and reclaimable amount, with
                        // no needed amount as construction entries have.
                        var (itemDefinition, total, reclaimable) = materials[i];
                        _materialDisplays[i].Display(itemDefinition, total, reclaimable);
                    }

                    // Clear unused displays.
                    for (var i = materials.Count; i < _materialDisplays.Count; i++)
                        _materialDisplays[i].Clear();
                }
                // No-cost road.
                else
                {
                    // All rows are cleared so leftovers from a previous road do not show beside
                    // the none-reclaimable container.
                    for (var i = 0; i < _materialDisplays.Count; i++)
                        _materialDisplays[i].Clear();
                    UGUIExtensions.Show(materialNoneReclaimableContainer);
                }

                // Refresh priority buttons.
                UpdatePriorityButtons();

                // Show upgrade info.
                if (road.UpgradeTarget != null)
                {
                    UGUIExtensions.Show(upgradeInfo);
                    upgradeRoadIcon.Display(road.UpgradeTarget);
                }
                else
                {
                    UGUIExtensions.Hide(upgradeInfo);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clears currently display data.
        /// </summary>
        public void Clear()
        {
            _road = null;
            gameObject.SetActive(false);
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Updates the state of the priority buttons based on the deconstruction of the road.
        /// </summary>
        private void UpdatePriorityButtons()
        {
            // Only one of the two buttons is highlighted at a time, and Normal highlights neither.
            switch (_road.DeconstructionPriority)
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
                // None is not a valid priority for a road being deconstructed and throws, like any
                // unknown value.
                case DeconstructionPriority.None:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Called when the pressed the high priority button.
        /// </summary>
        [UsedImplicitly]
        public void HighPriorityClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            // Pressing the button of the current priority toggles it back to Normal; otherwise it
            // sets High, replacing Highest if that was set.
            if (_road.DeconstructionPriority == DeconstructionPriority.High)
                _road.SetDeconstructionPriority(DeconstructionPriority.Normal);
            else
                _road.SetDeconstructionPriority(DeconstructionPriority.High);

            // Button highlights are refreshed at once, since Display only runs again when the
            // owner calls it.
            UpdatePriorityButtons();
        }

        /// <summary>
        /// Called when the pressed the highest priority button.
        /// </summary>
        [UsedImplicitly]
        public void HighestPriorityClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            if (_road.DeconstructionPriority == DeconstructionPriority.Highest)
                _road.SetDeconstructionPriority(DeconstructionPriority.Normal);
            else
                _road.SetDeconstructionPriority(DeconstructionPriority.Highest);

            UpdatePriorityButtons();
        }

        /// <summary>
        /// Gets the high priority button tooltip caption.
        /// </summary>
        private string OnHighTooltipCaption()
        {
            return "High priority";
        }
        
        /// <summary>
        /// Gets the high priority button tooltip description.
        /// </summary>
        private string OnHighTooltipDescription()
        {
            // Only the Highest button says the builder stays on site, which is why workerCantLeave
            // is false here.
            return GetPriorityTooltipDescription(DeconstructionPriority.High, "high", false);
        }
        
        /// <summary>
        /// Gets the highest priority button tooltip caption.
        /// </summary>
        private string OnHighestTooltipCaption()
        {
            return "Highest priority";
        }
        
        /// <summary>
        /// Gets the highest priority button tooltip description.
        /// </summary>
        private string OnHighestTooltipDescription()
        {
            return GetPriorityTooltipDescription(DeconstructionPriority.Highest, "highest", true);
        }

        /// <summary>
        /// Gets the priority tooltip description based on desired priority.
        /// </summary>
        /// <param name="priority">The desired road deconstruction priority.</param>
        /// <param name="priorityName">The font version of what this priority is called.</param>
        /// <param name="workerCantLeave">Is the worker required to finish this task?</param>
        private string GetPriorityTooltipDescription(DeconstructionPriority priority, string priorityName, bool workerCantLeave)
        {
            var description = "";
            // The first sentence depends on whether clicking would raise the priority or return it
            // to Normal, matching the click handlers.
            if (_road.DeconstructionPriority != priority)
                description += $"Click to change the priority for the deconstruction of this building to {priorityName}.";
            else
                description += "Click to change the priority back to normal for the deconstruction of this building.";

            description += Environment.NewLine + Environment.NewLine;

            // Unlike the construction text, nothing is said about material deliveries here.
            description += "Builders will choose this site over other lower priority sites.";
            if (workerCantLeave)
                description += " The builder won't leave this site once arrived.";
            else
                description += " The builder may choose to work at other sites.";

            return CodexManager.Instance.GetFormattedText(description);
        }

        /// <summary>
        /// Gets the construction progress bar tooltip caption.
        /// </summary>
        private string OnProgressTooltipCaption()
        {
            return "Construction progress";
        }
        
        /// <summary>
        /// Gets the construction progress bar tooltip description.
        /// </summary>
        private string OnProgressTooltipDescription()
        {
            var description = "";
            // Progress is floored, so 0.996 shows as 99 % and 100 % only appears at exactly 1.
            description += $"The deconstruction of this building is {Mathf.FloorToInt(_road.BuildProgress.TotalProgress * 100)} % complete.";
            description += Environment.NewLine + Environment.NewLine;

            // Required time rounds up and elapsed rounds down, so 12.3 s for both shows 13 and 12.
            description += $"* Required time: {Mathf.CeilToInt(_road.BuildProgress.TotalDuration)} sec";
            description += Environment.NewLine;
            description += $"* Elapsed time: {Mathf.FloorToInt(_road.BuildProgress.ElapsedDuration)} sec";

            return CodexManager.Instance.GetFormattedText(description);
        }

        /// <summary>
        /// Gets the reclaim upgrade target icon tooltip caption.
        /// </summary>
        private string OnUpgradeTooltipCaption()
        {
            // UpgradeTarget is dereferenced without a check; this tooltip is only reachable while
            // upgradeInfo is shown, which Display does only for a non-null target.
            return CodexManager.Instance.GetFormattedText("Pending upgrade to [R=" +
                                                          _road.UpgradeTarget.designation + "]");
        }
        
        /// <summary>
        /// Gets the reclaim upgrade target icon tooltip description.
        /// </summary>
        private string OnUpgradeTooltipDescription()
        {
            var description = "";
            // The [R=...] tag is codex markup that GetFormattedText resolves to the road's display
            // name.
            description += "Once the deconstruction of this road finishes, a new [R=" + _road.UpgradeTarget.designation +
                           "] will be constructed in its place.";

            return CodexManager.Instance.GetFormattedText(description);
        }

        #endregion
    }
}
