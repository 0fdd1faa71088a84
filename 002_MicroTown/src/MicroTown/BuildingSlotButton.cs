/*
 * Shows one work slot of a building in the inspection HUD and reports clicks to its owner. Display
 * reads the building's state, whether the slot is enabled, whether it has a selected task and
 * which unit works it. From these it sets the button sprite and turns on exactly one of five
 * status containers. It also builds a tooltip with the task, the worker and what a click will do.
 * SlotIndex and Active record what was shown, so the owner, told through Clicked, can act on this
 * slot; Initialize must set the owner before any click.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown {
  public class BuildingSlotButton : MonoBehaviour {
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ButtonSpriteSwapper buttonSpriteSwapper;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform workerContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform noWorkerContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform lastTaskContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform noActivityContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform pendingWorkContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider tooltipProvider;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TutorialArrowTarget tutorialArrowTarget;

    public int SlotIndex { get; private set; }
    /// <summary>
    /// Whether the slot was enabled at the last Display; the owner reads it together with SlotIndex
    /// after a click.
    /// </summary>
    public bool Active { get; private set; }

    private BuildingHudInspection _owner;

    public void Initialize(BuildingHudInspection owner) {
      _owner = owner;
    }

    public void Display(int slotIndex, Building building) {
      bool built = building.CurrentState == BaseBuilding.State.Ready;
      bool enabled = building.IsSlotEnabled(slotIndex);
      // Task selection and the worker are queried only once the building is Ready; before that the
      // slot counts as unselected and empty.
      bool selected = built && building.IsTaskSelected(slotIndex);
      Unit worker = built ? building.GetWorkerInSlot(slotIndex) : null;
      bool hasWorker = worker != null;

      this.SlotIndex = slotIndex;
      this.Active = enabled;

      container.Show();
      string tooltipCaption;

      if (enabled) {
        tooltipCaption = "Active work slot";
      }
      else {
        tooltipCaption = "Disabled work slot";
      }

      string tooltipDescription = "";

      if (enabled) {
        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
      }
      else {
        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
      }

      // For a built building, enabled and worker presence pick one of four containers; a disabled
      // slot that still has a worker shows lastTaskContainer. An unbuilt building shows pending
      // work if the slot is enabled and no activity otherwise.
      if (built) {
        workerContainer.gameObject.SetActive(enabled && hasWorker);
        noWorkerContainer.gameObject.SetActive(enabled && !hasWorker);
        lastTaskContainer.gameObject.SetActive(!enabled && hasWorker);
        noActivityContainer.gameObject.SetActive(!enabled && !hasWorker);
        pendingWorkContainer.gameObject.SetActive(false);
      }
      else {
        workerContainer.gameObject.SetActive(false);
        noWorkerContainer.gameObject.SetActive(false);
        lastTaskContainer.gameObject.SetActive(false);
        noActivityContainer.gameObject.SetActive(!enabled);
        pendingWorkContainer.gameObject.SetActive(enabled);
      }

      if (built) {
        // Task and worker lines appear for enabled or selected slots, so a disabled slot with a
        // selected task still lists that task.
        if (enabled || selected) {
          if (selected) {
            tooltipDescription += "Task: " + CodexManager.Instance.GetFormattedText(building.GetCurrentTaskString(slotIndex));
          }
          else {
            tooltipDescription += "Task not yet selected";
          }

          if (hasWorker) {
            tooltipDescription += Environment.NewLine + "Worker: " + CodexManager.Instance.GetFormattedText(worker.GetCurrentCommandString());
          }
          else if (selected) {
            tooltipDescription += Environment.NewLine + "Worker not yet assigned";
          }
        }

        // A blank line separates the status part from the click hint only when the status part
        // produced text.
        if (tooltipDescription != "") {
          tooltipDescription += Environment.NewLine + Environment.NewLine;
        }
      }

      if (enabled) {
        if (!built) {
          tooltipDescription += "A worker will arrive once the building is constructed.";
          tooltipDescription += Environment.NewLine + Environment.NewLine;
        }

        // The shortage hint is added only when the task manager does not report too few carriers.
        if (!hasWorker && !building.Owner.TaskManager.TooFewCarriers()) {
          tooltipDescription += "No free workers are available. (Check your profession ratios.)";
          tooltipDescription += Environment.NewLine + Environment.NewLine;
        }

        tooltipDescription += "Click to disable this work slot for the building. ";

        if (built) {
          if (hasWorker) {
            tooltipDescription += "The worker will finish their immediate task first.";
          }
        }
      }
      else {
        tooltipDescription += "Click to enable this work slot for the building. ";

        if (built) {
          if (!hasWorker) {
            tooltipDescription += "A free villager will come to work.";
          }
          else {
            tooltipDescription += "Current worker will continue to work.";
          }
        }
      }

      tooltipProvider.SetCustomTooltip(tooltipCaption, tooltipDescription);
      tutorialArrowTarget.BuildingDefinition = building.BuildingDefinition;
      // The tutorial arrow index is one-based, so slot 0 becomes 1.
      tutorialArrowTarget.Index = slotIndex + 1;
    }

    public void Clear() {
      this.container.Hide();
    }

    [UsedImplicitly]
    public void Clicked() {
      SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
      // The owner decides what the click does, using this button's SlotIndex and Active.
      _owner.SlotButtonClicked(this);
    }
  }
}
