/*
 * One tab header of the construction panel. Initialize binds it to a tab index and reads its icon
 * and tooltip from the definitions. Show records whether the tab is locked and resets it to its
 * unselected look; Activated highlights it, and Deactivated returns it to normal, or dimmed when
 * locked. Clicks are passed to the owning panel along with this tab.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown {
  public class ConstructionTab : MonoBehaviour {
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Image iconImage;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ButtonSpriteSwapper buttonSpriteSwapper;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ManualTooltipProvider tooltipProvider;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TutorialArrowTarget tutorialArrowTarget;

    public int TabIndex { get; private set; }

    private ConstructionHudPanel _owner;
    private bool _locked;
    
    public void Initialize(ConstructionHudPanel owner, int tabIndex) {
      _owner = owner;
      this.TabIndex = tabIndex;
      
      var tabEntry = DefinitionManager.Instance.constructionEntryDefinitions.tabs[tabIndex];
      this.iconImage.sprite = tabEntry.icon;
      this.tooltipProvider.SetCustomTooltip(tabEntry.tooltipCaption, tabEntry.tooltipContainer);
    }

    public void ManagedUpdate(float deltaTime) {
    }

    public void Show(bool locked) {
      this._locked = locked;
      this.container.Show();
      Deactivated();
      // The tutorial arrow index is one-based, so tab 0 becomes 1.
      tutorialArrowTarget.Index = TabIndex + 1;
    }

    public void Hide() {
      this.container.Hide();
    }

    public void Activated() {
      buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
    }

    public void Deactivated() {
      // A locked tab stays dimmed whenever it is not highlighted.
      if (_locked) {
        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
        return;
      }
      
      buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
    }

    [UsedImplicitly]
    public void Clicked() {
      SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
      _owner.TabClicked(this);
    }
  }
}
