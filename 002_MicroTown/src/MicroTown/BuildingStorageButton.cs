/*
 * Shows one storable item option for a building and reports clicks to its owner. Display picks the
 * item by index from the building definition's storable items. It marks the button active when
 * that item matches the building's current stored item and shows the item's icon. The tooltip is
 * produced on demand through callbacks registered in Initialize, so it reads Item and Active from
 * the last Display.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown {
  public class BuildingStorageButton : MonoBehaviour {
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ButtonSpriteSwapper buttonSpriteSwapper;
    [ValidateNotNull, ChildGameObjectsOnly]
    public EntityIconDisplay iconImage;
    [ValidateNotNull, ChildGameObjectsOnly]
    public CallbackTooltipProvider tooltipProvider;

    public bool Active { get; private set; }
    public ItemDefinition Item { get; private set; }

    private BuildingHudInspection _owner;
    private Building _building;
    private bool _locked;
    
    public void Initialize(BuildingHudInspection owner) {
      _owner = owner;
      // With callbacks, the text is built when the tooltip is requested, not when the button is
      // displayed.
      tooltipProvider.SetCallbacks(OnTooltipCaption, OnTooltipDescription);
    }

    public void Display(Building building, int index) {
      _building = building;
      
      container.Show();

      // index must lie within storableItems, or the list indexer throws.
      var item = building.BuildingDefinition.storableItems[index];
      this.Item = item;

      bool active = building.StorableItem == item;
      this.Active = active;

      if (active) {
        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
      }
      else {
        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
      }

      iconImage.Display(item);
    }

    public void Clear() {
      this.container.Hide();
    }

    private string OnTooltipCaption() {
      return "Storage option";
    }

    private string OnTooltipDescription() {
      string description = "";

      if (!_locked) {
        if (Active) {
          // The verb follows displayNameIsSingular, giving "is" or "are".
          description += "[I=" + Item.designation + "$] " + (Item.displayNameIsSingular ? "is" : "are") + " currently being stored here.";
        }
        else {
          description += "[I=" + Item.designation + "$] can be stored here.";

          description += Environment.NewLine + Environment.NewLine;

          description += "Click to switch the stored item to this.";
        }
      }
      else {
        description += "[I=" + Item.designation + "$] can be stored here eventually.";

        description += Environment.NewLine + Environment.NewLine;

        description += "This item is not yet unlocked.";
      }

      description += Environment.NewLine + Environment.NewLine;

      // Every branch ends with the item's own description after a blank line.
      description += "(" + Item.displayDescription + ")";

      return CodexManager.Instance.GetFormattedText(description);
    }

    [UsedImplicitly]
    public void Clicked() {
      SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
      _owner.StorageButtonClicked(this);
    }
  }
}
