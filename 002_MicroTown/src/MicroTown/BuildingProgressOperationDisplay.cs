/*
 * Fills one step indicator in a building's operation progress row and builds its tooltip. The
 * caller passes the step, its complete and current flags, an optional fill fraction and a sibling
 * index. Display stores the step, shows the container and orders it among its siblings. It then
 * picks the background sprite and fill level and sets a tooltip that differs for worker-operated
 * and unattended steps. Clear hides the container for steps that should not appear.
 */
using System;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown {
  public class BuildingProgressOperationDisplay : MonoBehaviour {
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ProgressBar progressBar;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Image progressBarBackgroundImage;
    [ValidateNotNull]
    public Sprite currentSprite;
    [ValidateNotNull]
    public Sprite pendingSprite;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider tooltipProvider;

    /// <summary>
    /// The step passed to the last Display call, so callers can tell which step this indicator
    /// shows.
    /// </summary>
    public BuildingDefinition.StepEntry StepEntry { get; private set; }

    public void Display(Building building, BuildingDefinition.StepEntry stepEntry, bool complete, bool current, float? fillAmount, int siblingIndex) {
      this.StepEntry = stepEntry;

      // Both manual display modes count as worker-operated; any other value gets the unattended
      // tooltip below.
      bool manual = stepEntry.hudOperationDisplay == BuildingDefinition.StepHudOperationDisplay.AsManualProgressFull || stepEntry.hudOperationDisplay == BuildingDefinition.StepHudOperationDisplay.AsManualProgressShort;

      container.Show();

      // Reordering on every call lets the caller reuse indicators and still lay them out in step
      // order.
      container.transform.SetSiblingIndex(siblingIndex);

      if (complete || current) {
        progressBarBackgroundImage.sprite = currentSprite;
      }
      else {
        progressBarBackgroundImage.sprite = pendingSprite;
      }

      // Complete wins over current, so a finished step shows full even if it is also flagged
      // current. fillAmount is read only for a current, incomplete step; a null there throws, and
      // every other case ignores it.
      if (complete) {
        progressBar.fillAmount = 1;
      }
      else if (!current) {
        progressBar.fillAmount = 0;
      }
      else {
        progressBar.fillAmount = fillAmount.Value;
      }

      string tooltipCaption = "Operation Progress";
      string tooltipDescription = "";

      if (manual) {
        tooltipDescription += "A worker operates the building at this step.";

        tooltipDescription += Environment.NewLine + Environment.NewLine;

        // "F0" rounds to whole seconds, so 12.6 is shown as "13".
        tooltipDescription += "This step normally takes " + stepEntry.workDuration.ToString("F0") + " sec.";

        if (stepEntry.productivityEffect == BuildingDefinition.ProductivityEffect.Adjusted) {
          // Productivity is a fraction floored to a whole percent, so 0.857 gives "85 %".
          tooltipDescription += " The duration is affected by worker productivity (currently at " + Mathf.FloorToInt(WorldManager.Instance.World.Productivity * 100) + " %).";
        }

        // This sentence depends only on the building wanting tools, not on whether any tools are
        // present.
        if (building.BuildingDefinition.wantedSupplies == BuildingDefinition.SuppliedItem.Tools) {
          tooltipDescription += " The duration is affected by having tools (currently " + Mathf.FloorToInt(DefinitionManager.Instance.globalValues.extraToolEfficiency * 100) + " % faster).";
        }
      }
      else {
        tooltipDescription += "The production is unattended at this step.";

        tooltipDescription += Environment.NewLine + Environment.NewLine;

        tooltipDescription += "This step takes " + stepEntry.automationDuration.ToString("F0") + " sec.";
      }

      tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(tooltipCaption), CodexManager.Instance.GetFormattedText(tooltipDescription));
    }

    public void Clear() {
      this.container.Hide();
    }
  }
}
