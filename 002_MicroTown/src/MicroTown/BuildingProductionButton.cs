/*
 * One selectable production item in the building inspection HUD. Display takes the item at the
 * given index of the definition's producible items, marks it Active when the building currently
 * produces it, and makes the button non-interactable when locked. The tooltip text is built on
 * demand from the state cached by the last Display and the building's pending production item. A
 * click is forwarded to the owner together with this button, so the owner can read Item.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class BuildingProductionButton : MonoBehaviour
    {
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform container;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ButtonSpriteSwapper buttonSpriteSwapper;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public EntityIconDisplay iconImage;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public CallbackTooltipProvider tooltipProvider;
        
        public ItemDefinition Item { get; private set; }

        public bool Active { get; private set; }
        
        private BuildingHudInspection _owner;
        private Building _building;
        private bool _locked;

        /// <summary>
        /// Tooltip callbacks are bound once here and read Item, Active, _locked and _building, so
        /// they assume Display has already run.
        /// </summary>
        public void Initialize(BuildingHudInspection owner)
        {
            _owner = owner;
            
            tooltipProvider.SetCallbacks(OnTooltipCaption, OnTooltipDescription);
        }

        /// <summary>
        /// index must be valid for multipleProducableItems; building and locked are cached for the
        /// tooltip callbacks.
        /// </summary>
        public void Display(Building building, int index, bool locked)
        {
            _building = building;
            _locked = locked;
            
            container.Show();
            
            var item = building.BuildingDefinition.multipleProducableItems[index];

            Item = item;
            var active = building.ProductionItem == item;
            Active = active;

            buttonSpriteSwapper.button.interactable = !locked;
            // Active takes precedence over locked, so an active item stays highlighted even when
            // locked; otherwise locked dims the button and the rest stay normal.
            if (active)
            {
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
            }
            else if (locked)
            {
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
            }
            else
            {
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
            }
            
            iconImage.Display(item);
        }
    
        public void Clear()
        {
            container.Hide();
        }

        private string OnTooltipCaption() => "Production option";

        private string OnTooltipDescription()
        {
            var formatted = "";

            // Three texts: locked says the item is not yet unlocked; active says it is being
            // produced and, if a different pending item exists, that this one is being finished;
            // inactive offers to switch and notes that a different pending item finishes first.
            // All of them end with the item's description.
            if (!_locked)
            {
                if (Active)
                {
                    // The verb follows displayNameIsSingular, giving "is" or "are".
                    formatted += "[I=" + Item.designation + "$] " + (Item.displayNameIsSingular ? "is" : "are") + " being produced here.";

                    if (_building.PendingProductionItem != null && _building.PendingProductionItem != _building.ProductionItem)
                    {
                        formatted += Environment.NewLine + Environment.NewLine;
                        formatted += "Currently finishing production of [I=" + _building.PendingProductionItem.designation + "$].";
                    }
                }
                else
                {
                    formatted += "[I=" + Item.designation + "$] can be produced here.";
                    formatted += Environment.NewLine + Environment.NewLine;
                    formatted += "Click to switch the produced item to this.";
                    
                    if (_building.PendingProductionItem != null && _building.PendingProductionItem != Item)
                    {
                        formatted += Environment.NewLine + Environment.NewLine;
                        formatted += "Current production of [I=" + _building.PendingProductionItem.designation + "$] will be finished first.";
                    }
                }
            }
            else
            {
                formatted += "[I=" + Item.designation + "$] can be produced here eventually.";
                formatted += Environment.NewLine + Environment.NewLine;
                formatted += "This item is not yet unlocked.";
            }
            
            formatted += Environment.NewLine + Environment.NewLine;
            formatted += "(" + Item.displayDescription + ")";
            
            return CodexManager.Instance.GetFormattedText(formatted, false);
        }

        [UsedImplicitly]
        public void Clicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            _owner.ProductionButtonClicked(this);
        }
    }
}
