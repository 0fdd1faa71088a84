/*
 * One row in a road's deconstruction panel that shows how much of a single material can still be
 * reclaimed. Display stores the total and the reclaimable count and fills the used bar from their
 * difference. The tooltip lists both counts in text form.
 */
using System;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class RoadDeconstructionMaterialDisplay : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public EntityIconDisplay iconDisplay;

        [ValidateNotNull, ChildGameObjectsOnly]
        public ProgressBar usedProgressBar;

        [ValidateNotNull, ChildGameObjectsOnly]
        public ProgressBar availableProgressBar;

        [ValidateNotNull, ChildGameObjectsOnly]
        public CallbackTooltipProvider tooltipProvider;

        private RoadInspectionDeconstructionDisplay _owner;
        private ItemDefinition _itemDefinition;
        private int _total;
        private int _reclaimable;

        public void Initialize(RoadInspectionDeconstructionDisplay owner)
        {
            _owner = owner;
            tooltipProvider.SetCallbacks(OnTooltipCaption, OnTooltipDescription);
        }

        /// <summary>
        /// Worked example: total 4 with 1 still reclaimable fills the used bar to (4 − 1) / 4 =
        /// 0.75. The available bar is always empty here.
        /// </summary>
        public void Display(ItemDefinition itemDefinition, int total, int reclaimable)
        {
            _itemDefinition = itemDefinition;
            _total = total;
            _reclaimable = reclaimable;
            
            gameObject.SetActive(true);
            iconDisplay.Display(itemDefinition);

            usedProgressBar.fillAmount = (total - reclaimable) / (float) total;
            availableProgressBar.fillAmount = 0;
        }

        public void Clear()
        {
            gameObject.SetActive(false);
        }

        private string OnTooltipCaption()
        {
            return CodexManager.Instance.GetFormattedText($"Construction material");
        }

        private string OnTooltipDescription()
        {
            string markup = "";

            // Singular or plural wording follows the total. The count is still printed in the
            // sentence itself.
            markup += _total > 1
                ? $"[I={_itemDefinition.designation}] x {_total} are reclaimable from deconstruction:"
                : $"[I={_itemDefinition.designation}] x {_total} is reclaimable from deconstruction:";

            // Each bullet is added only when its count is positive.
            if (_total > 0)
            {
                markup += Environment.NewLine + $"* {_total} total reclaimable";
            }

            if (_reclaimable > 0)
            {
                markup += Environment.NewLine + $"* {_reclaimable} can still be reclaimed";
            }

            return CodexManager.Instance.GetFormattedText(markup);
        }
    }
}
