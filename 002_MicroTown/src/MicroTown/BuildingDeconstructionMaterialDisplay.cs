/*
 * Shows one material that deconstruction can return, as an icon, a progress bar and a tooltip
 * giving the total and the part still reclaimable. Display caches the counts and sets the bars,
 * and the tooltip callbacks read the cached values when a tooltip is shown.
 */
using System;
using UnityEngine;

namespace MicroTown
{
    public class BuildingDeconstructionMaterialDisplay : MonoBehaviour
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

        private BuildingInspectionDeconstructionDisplay _owner;

        private ItemDefinition _itemDefinition;
        private int _total;
        private int _reclaimable;

        public void Initialize(BuildingInspectionDeconstructionDisplay owner)
        {
            _owner = owner;

            tooltipProvider.SetCallbacks(OnTooltipCaption, OnTooltipDescription);
        }

        public void Display(ItemDefinition itemDefinition, int total, int reclaimable)
        {
            _itemDefinition = itemDefinition;

            _total = total;
            _reclaimable = reclaimable;

            gameObject.SetActive(true);

            iconDisplay.Display(itemDefinition);

            // The used bar shows the share already taken: total 8 with 3 still reclaimable fills
            // it to 5/8 = 0.625. The available bar is kept empty here.
            usedProgressBar.fillAmount = (float) (total - reclaimable) / total;
            availableProgressBar.fillAmount = 0;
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

            // The wording switches to plural when more than one unit is reclaimable; the total
            // line below repeats the count as a bullet.
            tooltipText += _total > 1 ? $"[I={_itemDefinition.designation}] x {_total} are reclaimable from deconstruction:" : $"[I={_itemDefinition.designation}] x {_total} is reclaimable from deconstruction:";

            if (_total > 0)
            {
                tooltipText += $"{Environment.NewLine}* {_total} total reclaimable";
            }

            // This line is left out once nothing remains to reclaim.
            if (_reclaimable > 0)
            {
                tooltipText += $"{Environment.NewLine}* {_reclaimable} can still be reclaimed";
            }

            return CodexManager.Instance.GetFormattedText(tooltipText);
        }
    }
}
