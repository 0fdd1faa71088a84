/*
 * Pooled HUD panel that inspects one item. Activating the pooled element binds the general
 * tooltip, and recycling it unbinds it. Show records the item that the tooltip callbacks read,
 * sets the icon, and builds a caption from the item designation and an optional count.
 */
using JetBrains.Annotations;

namespace MicroTown
{
    public class ItemHudInspection : EntityHudInspection, IPooledElement
    {
        private Item _item;

        #region IPooledElement

        public void Created()
        {
        }

        /// <summary>
        /// Tooltip callbacks are bound only while the element is active, matching FinishUp in
        /// Recycled.
        /// </summary>
        public void Activated()
        {
            Initialize();
        }

        public void Recycled()
        {
            FinishUp();
        }

        public bool ManagedUpdate(float deltaTime)
        {
            return false;
        }

        #endregion
        
        protected override string GetGeneralTooltipCaption()
        {
            // Depends on Show having set _item before the tooltip opens.
            return CodexManager.Instance.GetFormattedText("[I=" + _item.ItemDefinition.designation + "]");
        }

        protected override string GetGeneralTooltipDescription()
        {
            return CodexManager.Instance.GetFormattedText(_item.ItemDefinition);
        }

        public void Show(Item item, int count)
        {
            _item = item;
            iconDisplay.Display(item.ItemDefinition);

            // The count suffix is added only for positive counts. A count of 3 appends " x 3", and
            // 0 adds nothing. Here the suffix is part of the formatted markup.
            captionText.text = CodexManager.Instance.GetFormattedText("[I=" + item.ItemDefinition.designation + "#]" + 
                                                                      (count > 0 ? " x " + count : ""));
            descriptionText.text = "";
        }
    }
}
