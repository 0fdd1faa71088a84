/*
 * One row in a road's construction panel that shows a single material's progress. Display stores
 * the counts, shows the material icon and sets two stacked progress bars. The tooltip callbacks
 * later turn the same stored counts into a text breakdown. Every unit of the total falls into one
 * of four groups: ready, booked, needed, or already used.
 */
using System;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class RoadConstructionMaterialDisplay : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public EntityIconDisplay iconDisplay;

        [ValidateNotNull, ChildGameObjectsOnly]
        public ProgressBar usedProgressBar;

        [ValidateNotNull, ChildGameObjectsOnly]
        public ProgressBar availableProgressBar;

        [ValidateNotNull, ChildGameObjectsOnly]
        public CallbackTooltipProvider tooltipProvider;

        private RoadInspectionConstructionDisplay _owner;
        private ItemDefinition _itemDefinition;
        /// <summary>
        /// The counts are stored so the tooltip, which is built lazily, reads the values from the
        /// last Display.
        /// </summary>
        private int _total;
        private int _ready;
        private int _booked;
        private int _needed;

        public void Initialize(RoadInspectionConstructionDisplay owner)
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

            // ready + booked + needed is what has not yet been built into the road. The rest of
            // the total has already been used.
            int progress = ready + booked + needed;

            int remainingConstruction = total - progress;

            // Worked example: total 10, ready 2, booked 3, needed 1 gives progress 6 and 4 already
            // used. The used bar fills to 0.4, and the available bar shows used plus ready at 0.6.
            usedProgressBar.fillAmount = (total - progress) / (float) total;
            availableProgressBar.fillAmount = (ready + remainingConstruction) / (float) total;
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

            int progress = _ready + _booked + _needed;

            // Same split as in Display. With the example above this is 4, which is listed as
            // "already used".
            int remainingConstruction = _total - progress;

            // Singular or plural wording follows the total, so a total of 1 reads "is required as
            // construction material".
            markup += _total > 1
                ? CodexManager.Instance.GetFormattedText($"[I={_itemDefinition.designation}] x {_total} are required as construction materials:")
                : CodexManager.Instance.GetFormattedText($"[I={_itemDefinition.designation}] x {_total} is required as construction material:");

            // A group is listed only when it is non-zero, so an empty group leaves no bullet.
            if (remainingConstruction > 0)
            {
                markup += Environment.NewLine + $"* {remainingConstruction} already used";
            }

            if (_ready > 0)
            {
                markup += Environment.NewLine + $"* {_ready} delivered and ready for use";
            }

            if (_booked > 0)
            {
                markup += Environment.NewLine + $"* {_booked} being delivered";
            }

            if (_needed > 0)
            {
                markup += Environment.NewLine + $"* {_needed} still needed to be delivered";
            }

            return markup;
        }
    }
}
