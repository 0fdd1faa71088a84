using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    /// <summary>
    /// Component that reports the construction progress details for a road.
    /// </summary>
    public class RoadInspectionConstructionDisplay : MonoBehaviour
    {
        /// <summary>
        /// Road construction material display to use.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RoadConstructionMaterialDisplay materialDisplayTemplate;

        /// <summary>
        /// Number of material displays to show.
        /// </summary>
        [OdinExtraAttributes.ValidatePositive]
        public int materialDisplayCount;

        /// <summary>
        /// Container for when there are no material displays to show.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RectTransform materialNoCostContainer;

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
        /// Progress bar of the construction.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public ProgressBar progressBar;

        /// <summary>
        /// Tooltip attached to the progress bar.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public CallbackTooltipProvider progressBarTooltip;

        private RoadHudInspection _owner;
        private Road _road;
        private System.Collections.Generic.List<RoadConstructionMaterialDisplay> _materialDisplays;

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
            // Clearing first leaves the display hidden with no road, so nothing shows until
            // Display is called with a road under construction.
            Clear();
            // The material display pool has a fixed size of materialDisplayCount; Display indexes
            // it by material position, so a road needing more materials than this throws an index
            // error.
            _materialDisplays = UGUIExtensions.InstantiateMany<RoadConstructionMaterialDisplay>(materialDisplayTemplate, materialDisplayCount, true);
            foreach (var materialDisplay in _materialDisplays)
                materialDisplay.Initialize(this);
            // Tooltip text is built by callbacks when a tooltip is shown, so it reads the road's
            // priority and progress at that moment rather than at Display time.
            highPriorityButtonTooltip.SetCallbacks(OnHighTooltipCaption, OnHighTooltipDescription);
            highestPriorityButtonTooltip.SetCallbacks(OnHighestTooltipCaption, OnHighestTooltipDescription);
            progressBarTooltip.SetCallbacks(OnProgressTooltipCaption, OnProgressTooltipDescription);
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
            // The road is kept even when the display hides, so the click handlers and tooltip
            // callbacks keep using the last road passed in.
            _road = road;

            // This display only applies while the road is being built; any other state hides the
            // whole object.
            if (road.CurrentState == BaseRoad.State.Constructing)
            {
                gameObject.SetActive(true);

                // Update progress.
                progressBar.fillAmount = road.BuildProgress.TotalProgress;

                // A road with a construction cost lists its needed materials; a no-cost road shows
                // the no-cost container in their place.
                if (road.RoadDefinition.constructionCost != ConstructionCosts.ConstructionCost.None)
                {
                    // Hiding the no-cost container here matters because a previously displayed
                    // no-cost road may have left it shown.
                    UGUIExtensions.Hide(materialNoCostContainer);

                    // Construction materials.
                    var materials = road.GetNeededConstructionMaterials();

                    for (var i = 0; i < materials.Count; i++)
                    {
                        // Each entry supplies the item, the total required, the amount ready, the
                        // amount booked and the amount still needed, passed through unchanged to
                        // the display at the same index.
                        var (itemDefinition, total, ready, booked, needed) = materials[i];
                        _materialDisplays[i].Display(itemDefinition, total, ready, booked, needed);
                    }

                    // Clear unused displays.
                    for (var i = materials.Count; i < _materialDisplays.Count; i++)
                        _materialDisplays[i].Clear();
                }
                // No-cost road.
                else
                {
                    // All material displays are cleared so rows left over from a previous road
                    // with costs do not remain visible.
                    UGUIExtensions.Show(materialNoCostContainer);

                    for (var i = 0; i < _materialDisplays.Count; i++)
                        _materialDisplays[i].Clear();
                }
                
                // Refresh priority buttons.
                UpdatePriorityButtons();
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
        /// Updates the state of the priority buttons based on the construction of the road.
        /// </summary>
        private void UpdatePriorityButtons()
        {
            // Only one of the two buttons is highlighted at a time, and Normal highlights neither.
            switch (_road.ConstructionPriority)
            {
                case ConstructionPriority.Normal:
                    highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    break;
                case ConstructionPriority.High:
                    highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
                    highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    break;
                case ConstructionPriority.Highest:
                    highPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    highestPriorityButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
                    break;
                // None is not a valid priority for a road under construction and throws, like any
                // unknown value.
                case ConstructionPriority.None:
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
            // The click sound plays before the priority changes, whatever the outcome.
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            
            // Pressing the button of the current priority toggles it back to Normal; pressing it
            // from any other priority sets High, so High and Highest replace each other.
            if (_road.ConstructionPriority == ConstructionPriority.High)
                _road.SetConstructionPriority(ConstructionPriority.Normal);
            else
                _road.SetConstructionPriority(ConstructionPriority.High);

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
            
            if (_road.ConstructionPriority == ConstructionPriority.Highest)
                _road.SetConstructionPriority(ConstructionPriority.Normal);
            else
                _road.SetConstructionPriority(ConstructionPriority.Highest);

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
            // is true there and false here.
            return GetPriorityTooltipDescription(ConstructionPriority.High, "high", false);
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
            return GetPriorityTooltipDescription(ConstructionPriority.Highest, "highest", true);
        }

        /// <summary>
        /// Gets the priority tooltip description based on desired priority.
        /// </summary>
        /// <param name="priority">The desired road construction priority.</param>
        /// <param name="priorityName">The font version of what this priority is called.</param>
        /// <param name="workerCantLeave">Is the worker required to finish this task?</param>
        private string GetPriorityTooltipDescription(ConstructionPriority priority, string priorityName, bool workerCantLeave)
        {
            // The text is built in the codex markup and formatted once at the end by
            // GetFormattedText.
            var description = "";
            
            // The first sentence depends on whether clicking would raise the priority or return it
            // to Normal, matching the toggle in the click handlers.
            if (_road.ConstructionPriority != priority)
                description += $"Click to change the priority for the construction of this building to {priorityName}.";
            else
                description += "Click to change the priority back to normal for the construction of this building.";

            description += Environment.NewLine + Environment.NewLine;

            description += "Builders will choose this site over other lower priority sites.";
            if (workerCantLeave)
                description += " The builder won't leave this site once arrived.";
            else
                description += " The builder may choose to work at other sites.";
            description += " Material delivery will be prioritized over other lower priority deliveries.";
            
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
            // Progress is floored so the percentage only reaches 100 when TotalProgress is exactly
            // 1; for example 0.996 shows as 99 %.
            description += $"The construction of this building is {Mathf.FloorToInt(_road.BuildProgress.TotalProgress * 100)} % complete.";
            description += Environment.NewLine + Environment.NewLine;

            // Required time rounds up and elapsed time rounds down, so elapsed never reads as more
            // than required; 12.3 s required and 12.3 s elapsed show as 13 and 12.
            description += $"* Required time: {Mathf.CeilToInt(_road.BuildProgress.TotalDuration)} sec";
            description += Environment.NewLine;
            description += $"* Elapsed time: {Mathf.FloorToInt(_road.BuildProgress.ElapsedDuration)} sec";

            return CodexManager.Instance.GetFormattedText(description);
        }

        #endregion
    }
}
