/*
 * Shows one input step of a building operation. Display places the entry at a given sibling
 * position, styles it as complete, current or pending, and shows either the item's icon or an
 * unknown placeholder, with a tooltip that matches. Clear hides the container again.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;
using Sirenix.OdinInspector;

namespace MicroTown
{
	public class BuildingInputOperationDisplay : MonoBehaviour
	{
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform container;
		[ValidateNotNull][ChildGameObjectsOnly] public ButtonSpriteSwapper buttonSpriteSwapper;
		[ValidateNotNull][ChildGameObjectsOnly] public EntityIconDisplay iconDisplay;
		[ValidateNotNull][ChildGameObjectsOnly] public RectTransform unknownIconDisplay;
		[ValidateNotNull][ChildGameObjectsOnly] public ManualTooltipProvider tooltipProvider;

		public void Display(bool complete, bool current, [CanBeNull] ItemDefinition item, int siblingIndex)
		{
			container.Show();
			// The sibling index sets this entry's position among its siblings, which orders the
			// steps in the layout.
			container.transform.SetSiblingIndex(siblingIndex);
			// A complete step is highlighted even when it is also current; only a step that is
			// neither complete nor current is dimmed.
			if (complete) {
				buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
			} else if (current) {
				buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
			} else {
				buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
			}
			// A null item means the input is not chosen yet, so the placeholder icon and the
			// generic tooltip text are used.
			if (item != null) {
				iconDisplay.Display(item);
				unknownIconDisplay.Hide();
			} else {
				iconDisplay.Hide();
				unknownIconDisplay.Show();
			}
			
			var caption = "Operation Input";
			
			string description = "";
			if (item != null) {
				description += $"[I={item.designation}] is consumed at this step.";
				description += System.Environment.NewLine + System.Environment.NewLine;
				description += "(" + item.displayDescription + ")";
			} else {
				description += "An input item is consumed at this step. The exact item is chosen once work starts.";	
			}
			tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(caption), CodexManager.Instance.GetFormattedText(description));
			
			
		}

		public void Clear()
		{
			container.Hide();
		}
	}
}
