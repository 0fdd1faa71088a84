/*
 * One save-slot button inside a SlotMenuPanel. Initialize binds it to a slot index and its owner.
 * Display reads that slot from SlotManager and, based on the slot state, sets the sprite set,
 * whether the button is clickable, the caption and the timestamp line. Clicks are forwarded to the
 * owner with this button. The owner's AllowClickingEmptyOrMissingOrOutdated decides whether empty,
 * version-mismatched and missing slots can be clicked, while Save and NoInfo slots are always
 * clickable.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class SlotButton : MonoBehaviour
    {
        public int SlotIndex { get; private set; }

        [ValidateNotNull, ChildGameObjectsOnly]
        public ButtonSpriteSwapper buttonSpriteSwapper;

        [ValidateNotNull, ChildGameObjectsOnly]
        public Button ownButton;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI caption;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI timestamp;

        private SlotMenuPanel _owner;

        /// <summary>
        /// Must run before Display or Clicked, since both use _owner and the index.
        /// </summary>
        public void Initialize(int slotIndex, SlotMenuPanel owner)
        {
            _owner = owner;
            SlotIndex = slotIndex;
        }

        public void Display()
        {
            var slot = SlotManager.Instance.slots[SlotIndex];

            switch (slot.State)
            {
                case SlotManager.SlotState.Empty:
                    // Empty slots show the Normal sprite when clickable and the Dimmed sprite
                    // otherwise, whereas the error states below keep the Error sprite either way.
                    if (_owner.AllowClickingEmptyOrMissingOrOutdated) buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    else buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
                    ownButton.interactable = _owner.AllowClickingEmptyOrMissingOrOutdated;
                    caption.text = "Empty slot";
                    timestamp.text = "";
                    break;
                case SlotManager.SlotState.Save:
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    ownButton.interactable = true;
                    // Autosaves are numbered from after the manual slots: with N manual slots,
                    // index N shows Autosave #1. Manual saves show index + 1, so index 0 is Save
                    // #1.
                    if (slot.Designation == SlotManager.SlotDesignation.Autosave)
                        caption.text = $"Autosave #{SlotIndex + 1 - SlotManager.manualSlotCount}";
                    else caption.text = $"Save #{SlotIndex + 1}";

                    timestamp.text = FormatExtraSlotInfo(slot);
                    break;
                // Newer, old, missing and empty slots follow the owner's setting for being clickable.
                case SlotManager.SlotState.VersionTooHigh:
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Error);
                    ownButton.interactable = _owner.AllowClickingEmptyOrMissingOrOutdated;
                    caption.text = "INVALID VERSION (too high)";
                    timestamp.text = FormatExtraSlotInfo(slot);
                    break;
                case SlotManager.SlotState.VersionTooLow:
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Error);
                    ownButton.interactable = _owner.AllowClickingEmptyOrMissingOrOutdated;
                    caption.text = "INVALID VERSION (too low)";
                    timestamp.text = FormatExtraSlotInfo(slot);
                    break;
                case SlotManager.SlotState.Missing:
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Error);
                    ownButton.interactable = _owner.AllowClickingEmptyOrMissingOrOutdated;
                    caption.text = "MISSING SAVE FILE";
                    timestamp.text = FormatExtraSlotInfo(slot);
                    break;
                case SlotManager.SlotState.NoInfo:
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Error);
                    // NoInfo slots stay clickable regardless of the owner's setting.
                    ownButton.interactable = true;
                    caption.text = "UNEXPECTED SAVE FILE";
                    timestamp.text = FormatExtraSlotInfo(slot);
                    break;
                default:
                    // Any state not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string FormatExtraSlotInfo(SlotManager.Slot slot)
        {
            // The stored timestamp is used as DateTime ticks, and the constructor throws if it is
            // out of range. In the format, / and : are culture date and time separators, so a
            // result looks like 2020/01/02 03:04:05 V followed by the version.
            var dateTime = new DateTime(slot.Timestamp);
            return $"{dateTime:yyyy/MM/dd HH:mm:ss} V{slot.Version}";
        }

        [UsedImplicitly]
        public void Clicked(){
            _owner.SlotClicked(this);
        }
    }
}
