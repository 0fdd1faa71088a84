/*
 * Shows one construction material of a building under construction as an icon with two stacked
 * progress bars, plus a tooltip that splits the required amount into used, delivered, in-transit
 * and still-needed parts. The owner calls Display with the counts, and the tooltip is built later
 * from the cached counts.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace MicroTown
{
    public class BuildingConstructionMaterialDisplay : MonoBehaviour
    {
        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public EntityIconDisplay iconDisplay;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ProgressBar usedProgressBar;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ProgressBar availableProgressBar;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public CallbackTooltipProvider tooltipProvider;

        private BuildingInspectionConstructionDisplay _owner;

        private ItemDefinition _itemDefinition;
        /// <summary>
        /// total is the full requirement; ready, booked and needed are the parts not yet consumed,
        /// and whatever remains of total is treated as used up.
        /// </summary>
        private int _total;
        private int _ready;
        private int _booked;
        private int _needed;

        public void Initialize(BuildingInspectionConstructionDisplay owner)
        {
            _owner = owner;

            tooltipProvider.SetCallbacks(OnTooltipCaption, OnTooltipDescription);
        }

        public void Display(ItemDefinition itemDefinition, int total, int ready, int booked, int needed)
        {
            _itemDefinition = itemDefinition;

            _total = total;
            _ready = ready;
            _booked = booked;
            _needed = needed;

            gameObject.SetActive(true);

            iconDisplay.Display(itemDefinition);

            // Example: total 10, ready 2, booked 3, needed 1 gives 6 still to receive and 4 used
            // up, so the used bar fills to 0.4 and the available bar, which counts used plus
            // ready, fills to 0.6.
            int totalToRecieve = _ready + _booked + _needed;
            int usedUp = total - totalToRecieve;

            usedProgressBar.fillAmount = (float) (total - totalToRecieve) / total;
            availableProgressBar.fillAmount = (float) (ready + usedUp) / total;
        }

        public void Clear()
        {
            gameObject.SetActive(false);
        }

        private string OnTooltipCaption()
        {
            return CodexManager.Instance.GetFormattedText("Construction material");
        }

        private string OnTooltipDescription()
        {
            string tooltipText = "";

            int totalToRecieve = _ready + _booked + _needed;
            int usedUp = _total - totalToRecieve;

            // Singular or plural wording depends on whether more than one unit is required.
            tooltipText += _total > 1 ? CodexManager.Instance.GetFormattedText($"[I={_itemDefinition.designation}] x {_total} are required as construction materials:") : CodexManager.Instance.GetFormattedText($"[I={_itemDefinition.designation}] x {_total} is required as construction material:");

            // Each category line appears only when its count is positive, so parts with a count of
            // zero are left out.
            if (usedUp > 0)
            {
                tooltipText += $"{Environment.NewLine}* {usedUp} already used";
            }

            if (_ready > 0)
            {
                tooltipText += $"{Environment.NewLine}* {_ready} delivered and ready for use";
            }

            if (_booked > 0)
            {
                tooltipText += $"{Environment.NewLine}* {_booked} being delivered";
            }

            if (_needed > 0)
            {
                tooltipText += $"{Environment.NewLine}* {_needed} still needed to be delivered";
            }

            return tooltipText;
        }
    }
}
