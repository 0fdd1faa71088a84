/*
 * Shows the supply state of a building that wants tools or clothing and reports clicks to its
 * owner. Display reads whether delivery is enabled, the remaining supply amount and whether a
 * delivery is underway. It sets the progress bar, picks the icon setup for the building's wanted
 * supply, toggles one status image and the inactive overlay, and builds a tooltip for that supply
 * kind. Building, Tooled and Active keep what was shown for the owner. A wanted supply of None, or
 * any unlisted value, makes Display throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown {
  public class BuildingSupplyButton : MonoBehaviour {
    [ValidateNotNull, ChildGameObjectsOnly]
    public TextMeshProUGUI labelText;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ProgressBar progressBar;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Image suppliedContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Image noSuppliesContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Image missingSuppliesContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Image pendingSuppliesContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform inactiveContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider tooltipProvider;

    /// <summary>
    /// The attributes require one entry per non-default supply kind, each unique, so the First
    /// lookup below matches exactly one entry for Tools or Clothing.
    /// </summary>
    [ValidateAllEnumValuesExceptDefaultUsed(nameof(IconSetup.supply)), ValidateAllValuesUnique(nameof(IconSetup.supply))]
    public List<IconSetup> iconSetups;

    public Building Building { get; private set; }
    /// <summary>
    /// True when some supply remains, whether that supply is tools or clothing.
    /// </summary>
    public bool Tooled { get; private set; }
    public bool Active { get; private set; }

    private BuildingHudInspection _owner;

    public void Initialize(BuildingHudInspection owner) {
      _owner = owner;
    }

    public void Display(Building building) {
      this.Building = building;

      bool active = building.SupplyItemDeliveryEnabled;
      // SupplyAmount is used as a fraction of a full supply: it feeds the bar directly and is
      // multiplied by 100 to show a percent.
      bool hasSupplies = building.SupplyAmount > 0;
      bool deliveryIncoming = building.ToolBeingDelivered;

      this.Active = active;
      this.Tooled = hasSupplies;

      // Hidden first, then toggled again further down from the delivery flag.
      inactiveContainer.Hide();

      if (hasSupplies) {
        progressBar.fillAmount = building.SupplyAmount;
      }
      else {
        progressBar.fillAmount = 0;
      }

      // First throws if no setup lists the wanted supply.
      var currentIconSetup = iconSetups.First(s => s.supply == building.BuildingDefinition.wantedSupplies);
      
      // Exactly one status image is shown. Supplied shows when supply remains; otherwise
      // no-supplies shows if delivery is off, pending if delivery is on and underway, and missing
      // if it is on with nothing underway.
      suppliedContainer.Toggle(currentIconSetup.suppliedSprite, hasSupplies);
      noSuppliesContainer.Toggle(currentIconSetup.noSuppliesSprite, !hasSupplies && !active);
      pendingSuppliesContainer.Toggle(currentIconSetup.pendingSuppliesSprite, !hasSupplies && active && deliveryIncoming);
      missingSuppliesContainer.Toggle(currentIconSetup.missingSuppliesSprite, !hasSupplies && active && !deliveryIncoming);
      
      labelText.text = currentIconSetup.label;
      
      inactiveContainer.Toggle(!active);

      string tooltipCaption;
      string tooltipDescription = "";
      switch (building.BuildingDefinition.wantedSupplies) {
        case BuildingDefinition.SuppliedItem.Tools:
          if (Active) {
            tooltipCaption = "Tool usage";
          }
          else {
            tooltipCaption = "Tool usage disabled";
          }

          // Plural wording is used when the definition has more than one work slot.
          string workersWord = building.BuildingDefinition.numberOfSlots > 1 ? "workers" : "worker";

          if (hasSupplies) {
            int speed = Mathf.FloorToInt(DefinitionManager.Instance.globalValues.extraToolEfficiency * 100);
            tooltipDescription += "This building is supplied with [I=Tool$] for the " + workersWord + ". Manual work productivity is " + speed + " % faster.";

            tooltipDescription += Environment.NewLine + Environment.NewLine;

            int percent = Mathf.CeilToInt(building.SupplyAmount * 100);
            // Remaining seconds are the amount divided by the owner's usage rate, rounded up, so
            // 0.5 at 0.01 per second gives 50 sec. The percent is also rounded up, so 0.501 shows
            // 51 %.
            int timeSecs = Mathf.CeilToInt(building.SupplyAmount / building.Owner.GetToolUsageSpeed());
            tooltipDescription += "The tools have " + percent + " % (" + timeSecs + " sec) usage remaining.";
          }
          else {
            tooltipDescription += "This building has no [I=Tool$] available for the " + workersWord + ".";
          }

          if (deliveryIncoming) {
            tooltipDescription += Environment.NewLine + Environment.NewLine;

            tooltipDescription += "A [I=Tool] is currently being delivered.";
          }

          tooltipDescription += Environment.NewLine + Environment.NewLine;

          // The click hint describes toggling delivery and adds what happens to supplies already
          // delivered and to any delivery underway.
          if (active) {
            tooltipDescription += "Click to disable [I=Tool] delivery for the building.";
            if (hasSupplies) {
              tooltipDescription += " Workers will continue using previously-delivered tools until they run out.";
            }

            if (deliveryIncoming) {
              tooltipDescription += " Current tool delivery will be cancelled.";
            }
          }
          else {
            tooltipDescription += "Click to enable [I=Tool] delivery for the building.";
          }

          break;
        case BuildingDefinition.SuppliedItem.Clothing:
          if (Active) {
            tooltipCaption = "Clothing usage";
          }
          else {
            tooltipCaption = "Clothing usage disabled";
          }

          if (hasSupplies) {
            tooltipDescription += "This building is supplied with [I=Clothing$] for the residents.";

            tooltipDescription += Environment.NewLine + Environment.NewLine;

            int percent = Mathf.CeilToInt(building.SupplyAmount * 100);
            int timeSecs = Mathf.CeilToInt(building.SupplyAmount / building.Owner.GetClothingUsageSpeed());
            tooltipDescription += "The clothing has " + percent + " % (" + timeSecs + " sec) usage remaining.";
          }
          else {
            tooltipDescription += "This building has no [I=Clothing$] available for the residents.";
          }

          if (deliveryIncoming) {
            tooltipDescription += Environment.NewLine + Environment.NewLine;

            tooltipDescription += "[I=Clothing] is currently being delivered.";
          }

          tooltipDescription += Environment.NewLine + Environment.NewLine;

          if (active) {
            tooltipDescription += "Click to disable [I=Clothing] delivery for the building.";
            if (hasSupplies) {
              tooltipDescription += " Residents will continue using previously-delivered clothing until they run out.";
            }

            if (deliveryIncoming) {
              tooltipDescription += " Current clothing delivery will be cancelled.";
            }
          }
          else {
            tooltipDescription += "Click to enable [I=Clothing] delivery for the building.";
          }

          break;
        case BuildingDefinition.SuppliedItem.None:
        default:
          // None has no icon setup or tooltip, so reaching it is treated as an invalid argument.
          throw new ArgumentOutOfRangeException();
      }

      tooltipProvider.SetCustomTooltip(tooltipCaption, tooltipDescription);
    }

    [UsedImplicitly]
    public void Clicked() {
      SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
      // The owner receives this button for both supply kinds and can read its Building and Active.
      _owner.ToolButtonClicked(this);
    }

    [Serializable]
    public class IconSetup {
      [ValidateNotDefault]
      public BuildingDefinition.SuppliedItem supply;
      [ValidateNotEmpty]
      public string label;
      [ValidateNotNull]
      public Sprite suppliedSprite;
      [ValidateNotNull]
      public Sprite noSuppliesSprite;
      [ValidateNotNull]
      public Sprite missingSuppliesSprite;
      [ValidateNotNull]
      public Sprite pendingSuppliesSprite;
    }
  }
}
