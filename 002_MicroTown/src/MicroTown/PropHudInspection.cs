/*
 * Pooled HUD panel that inspects one prop. Activating the pooled element binds the general
 * tooltip, and recycling it unbinds it. Show records the prop that the tooltip callbacks read,
 * activates the panel, sets the icon from the prop's variant, and builds the caption with an
 * optional count.
 */
using JetBrains.Annotations;

namespace MicroTown
{
    public class PropHudInspection : EntityHudInspection, IPooledElement
    {
        private Prop _prop;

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
            // Depends on Show having set _prop before the tooltip opens.
            return CodexManager.Instance.GetFormattedText("[P=" + _prop.PropDefinition.designation + "]");
        }

        protected override string GetGeneralTooltipDescription()
        {
            return CodexManager.Instance.GetFormattedText(_prop.PropDefinition);
        }

        /// <summary>
        /// The panel activates its own game object here, so the caller does not need to.
        /// </summary>
        public void Show(Prop prop, int count)
        {
            _prop = prop;
            
            gameObject.SetActive(true);
            
            iconDisplay.Display(prop);

            // Unlike the item panel, the count suffix is appended after formatting. A count of 2
            // adds " x 2", and zero or less adds nothing.
            captionText.text = CodexManager.Instance.GetFormattedText("[P=" + prop.PropDefinition.designation + "]") +
                               (count > 0 ? " x " + count : "");
            descriptionText.text = "";
        }
    }
}
