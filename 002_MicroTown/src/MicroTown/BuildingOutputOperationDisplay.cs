/*
 * Draws one output step of the operation strip. It positions itself by sibling index and
 * highlights when the step is done or in progress. It shows either the item's icon or an unknown
 * placeholder, with matching tooltip text.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class BuildingOutputOperationDisplay : MonoBehaviour
    {
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform container;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ButtonSpriteSwapper buttonSpriteSwapper;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public EntityIconDisplay iconDisplay;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform unknownIconDisplay;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ManualTooltipProvider tooltipProvider;

        public void Display(bool complete, bool current, [CanBeNull] ItemDefinition item, int siblingIndex)
        {
            container.Show();
            // The sibling index puts this display at its group's position among the input,
            // progress and output displays sharing the parent.
            container.transform.SetSiblingIndex(siblingIndex);

            // Completed or current steps are highlighted; upcoming ones are dimmed.
            if (complete || current)
            {
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
            }
            else
            {
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
            }

            // A null item means the output isn't decided yet, so the placeholder replaces the icon
            // and the tooltip uses the generic text.
            if (item != null)
            {
                iconDisplay.Display(item);
                unknownIconDisplay.Hide();
            }
            else
            {
                iconDisplay.Hide();
                unknownIconDisplay.Show();
            }
            
            var caption = "Operation Output";
            var description = "";
            if (item != null)
            {
                description += "[I=" + item.designation + "] is produced at this step.";
                description += System.Environment.NewLine + System.Environment.NewLine;
                description += "(" + item.displayDescription + ")";
            }
            else
            {
                description += "An output item is produced at this step. The exact item is chosen once work starts.";
            }
            
            // Both caption and description pass through CodexManager.GetFormattedText before
            // reaching the tooltip.
            tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(caption, false), CodexManager.Instance.GetFormattedText(description, false));
        }

        public void Clear()
        {
            container.Hide();
        }
    }
}
