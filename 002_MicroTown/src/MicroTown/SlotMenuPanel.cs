/*
 * Base for menu panels that list save slots. Initialized clones the button template once per slot,
 * counting autosave slots only when the subclass shows them, and binds each button to its index
 * and this panel. Opening redraws every button, and subclasses decide what a click does.
 */
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown {
  public abstract class SlotMenuPanel : QuickPanel.Panel {
    [ValidateNotNull, ChildGameObjectsOnly]
    public SlotButton slotButtonTemplate;

    /// <summary>
    /// Outside gameplay the panel uses fixed blocking and no fading instead of its configured
    /// defaults.
    /// </summary>
    public override QuickPanel.PanelBlocker.BlockingSetup BlockingSetup =>
      Game.Instance.InGameplay ? defaultBlockingSetup : QuickPanel.PanelBlocker.BlockingSetup.OnOpenAndClose;

    public override QuickPanel.PanelFader.FadingSetup FadingSetup =>
      Game.Instance.InGameplay ? defaultFadingSetup : QuickPanel.PanelFader.FadingSetup.DontFade;

    public abstract bool AllowClickingEmptyOrMissingOrOutdated { get; }
    public abstract bool ShowAutosaveSlots { get; }

    private System.Collections.Generic.List<SlotButton> _slotButtons;

    public override void Initialized() {
      // With autosaves hidden, only manualSlotCount buttons exist, and their indexes still go
      // through the slot-designation mapping below.
      _slotButtons = slotButtonTemplate.InstantiateMany(ShowAutosaveSlots ? SlotManager.slotCount : SlotManager.manualSlotCount);
      for (var i = 0; i < _slotButtons.Count; i++) {
        // When autosaves are hidden, a button whose index maps to a non-Manual designation is
        // never initialized.
        if (!ShowAutosaveSlots && SlotManager.Instance.SlotIndexToSlotDesignation(i) != SlotManager.SlotDesignation.Manual) {
          continue;
        }
        _slotButtons[i].Initialize(i, this);
      }
    }

    protected override void Opening() {
      DisplaySlotButtons();
    }

    protected void DisplaySlotButtons() {
      for (var i = 0; i < _slotButtons.Count; i++) {
        _slotButtons[i].Display();
      }
    }

    public abstract void SlotClicked(SlotButton button);
  }
}
