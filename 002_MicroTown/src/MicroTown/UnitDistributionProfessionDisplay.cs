/*
 * Shows and edits one profession's value in the world's profession proportions. Initialize binds
 * the display to an entry from the panel. Display writes the name, the label, the current value
 * and the tooltip. The up and down buttons change the matching proportions field and redraw.
 * Carrier maps to minCarriers and Builder to maxBuilders.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace MicroTown
{
    public class UnitDistributionProfessionDisplay : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public EntityIconDisplay iconDisplay;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI nameText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI ratioText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI ratioLabelText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public ManualTooltipProvider buildingTooltipProvider;

        private UnitDistributionPanel _owner;

        /// <summary>
        /// Entry that supplies the texts and the Profession that picks the field. Initialize must
        /// set it before Display runs.
        /// </summary>
        private UnitDistributionPanel.ProfessionEntry _profession;

        public void Initialize(UnitDistributionPanel owner, UnitDistributionPanel.ProfessionEntry profession)
        {
            _owner = owner;
            _profession = profession;
        }

        public void ManagedUpdate(float deltaTime)
        {
            Display();
        }

        public void Display()
        {
            nameText.text = _profession.displayName;
            ratioLabelText.text = _profession.ratioLabel;
            // Reads the live value on each redraw, so changes made elsewhere show on the next
            // frame.
            ratioText.text = GetProfessionValue(_profession.profession).ToString();

            string tooltipCaption = _profession.displayName;
            string tooltipDescription = _profession.tooltipDescription;
            // The tooltip is set again on each redraw from the entry's texts.
            buildingTooltipProvider.SetCustomTooltip(tooltipCaption, tooltipDescription, false);
        }

        private static string ProfessionToName(UnitDistributionPanel.Profession profession)
        {
            switch (profession)
            {
                case UnitDistributionPanel.Profession.Carrier:
                    return "Carriers";
                case UnitDistributionPanel.Profession.Builder:
                    return "Builders";
                default:
                    throw new ArgumentOutOfRangeException(nameof(profession), profession, null);
            }
        }


        /// <summary>
        /// Carrier reads minCarriers and Builder reads maxBuilders. Any other value throws.
        /// </summary>
        private static int GetProfessionValue(UnitDistributionPanel.Profession profession)
        {
            var pp = WorldManager.Instance.World.TaskManager.ProfessionProportions;

            switch (profession)
            {
                case UnitDistributionPanel.Profession.Carrier:
                    return pp.minCarriers;
                case UnitDistributionPanel.Profession.Builder:
                    return pp.maxBuilders;
                default:
                    throw new ArgumentOutOfRangeException(nameof(profession), profession, null);
            }
        }

        [UsedImplicitly]
        public void RatioUpClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            var pp = WorldManager.Instance.World.TaskManager.ProfessionProportions;
            switch (_profession.profession)
            {
                case UnitDistributionPanel.Profession.Carrier:
                    // No upper bound is applied here; each click adds one.
                    pp.minCarriers += 1;
                    break;
                case UnitDistributionPanel.Profession.Builder:
                    pp.maxBuilders += 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Redraws at once instead of waiting for the panel's next frame.
            Display();
        }

        [UsedImplicitly]
        public void RatioDownClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            var pp = WorldManager.Instance.World.TaskManager.ProfessionProportions;
            switch (_profession.profession)
            {
                case UnitDistributionPanel.Profession.Carrier:
                    // Stops at zero: at 0 a click leaves the value at 0, and at 3 it becomes 2.
                    if (pp.minCarriers > 0)
                        pp.minCarriers -= 1;
                    break;
                case UnitDistributionPanel.Profession.Builder:
                    if (pp.maxBuilders > 0)
                        pp.maxBuilders -= 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Display();
        }
    }
}
