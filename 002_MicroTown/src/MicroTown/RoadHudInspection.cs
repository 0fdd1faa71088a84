/*
 * HUD inspection panel for a single road. It owns the construction and deconstruction material
 * displays, the deconstruct button and a set of upgrade buttons made from a template. Initialize
 * wires every child back to this panel and starts hidden. Show records the road that the tooltips
 * and click handlers rely on, then refreshes every child. Button clicks come back here and become
 * calls on the road that depend on its current state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MicroTown
{
    public class RoadHudInspection : EntityHudInspection
    {
        #region Inspector variables

        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RoadInspectionConstructionDisplay constructionDisplay;

        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RoadInspectionDeconstructionDisplay deconstructionDisplay;

        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RoadDeconstructButton deconstructButton;

        /// <summary>
        /// Template that Initialize copies upgradeButtonCount times. The copies, not the template,
        /// are the ones shown and tracked.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RoadUpgradeButton upgradeButtonTemplate;

        [OdinExtraAttributes.ValidatePositive]
        public int upgradeButtonCount;

        #endregion
        
        /// <summary>
        /// The road last passed to Show. Tooltip callbacks and both click handlers read it, so Show
        /// must run before any of them.
        /// </summary>
        private Road _road;
        private List<RoadUpgradeButton> _upgradeButtons;

        /// <summary>
        /// Must run before Show, because Show loops over _upgradeButtons, which are created here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            constructionDisplay.Initialize(this);
            deconstructionDisplay.Initialize(this);
            deconstructButton.Initialize(this);
            
            // The list length equals upgradeButtonCount and later sets how many upgrade buttons
            // Show refreshes.
            _upgradeButtons = upgradeButtonTemplate.InstantiateMany(upgradeButtonCount, true);

            foreach (var button in _upgradeButtons)
            {
                button.Initialize(this);
            }
            
            Hide();
        }

        /// <summary>
        /// Forwards the frame time to the two material displays. The buttons take no per-frame
        /// update.
        /// </summary>
        public void ManagedUpdate(float deltaTime)
        {
            constructionDisplay.ManagedUpdate(deltaTime);
            deconstructionDisplay.ManagedUpdate(deltaTime);
        }
        
        protected override string GetGeneralTooltipCaption()
        {
            return CodexManager.Instance.GetFormattedText("[R=" + _road.RoadDefinition.designation + "]");
        }

        protected override string GetGeneralTooltipDescription()
        {
            return CodexManager.Instance.GetFormattedText(_road.RoadDefinition);
        }

        public void Show(Road road)
        {
            _road = road;
            
            gameObject.SetActive(true);
            
            iconDisplay.Display(road);

            string caption = "[R=" + road.RoadDefinition.designation + "]";

            // The caption notes an active construction or deconstruction. A deconstruction that
            // has an upgrade target is labelled as part of an upgrade.
            if (_road.CurrentState == BaseRoad.State.Constructing)
            {
                caption += " (under construction)";
            }
            else if (_road.CurrentState == BaseRoad.State.Deconstructing)
            {
                if (_road.UpgradeTarget != null)
                {
                    caption += " (deconstruction for upgrade)";
                }
                else
                {
                    caption += " (under deconstruction)";
                }
            }
                
            captionText.text = CodexManager.Instance.GetFormattedText(caption);
            descriptionText.text = "";
            
            constructionDisplay.Display(road);
            deconstructionDisplay.Display(road);
            deconstructButton.Display(road);

            // Each upgrade button gets its index as well as the road, so button i can show the
            // road's i-th option.
            for (int i = 0; i < _upgradeButtons.Count; i++)
            {
                _upgradeButtons[i].Display(road, i);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Maps the road's state to an action: a road under construction cancels its construction,
        /// a ready road starts deconstruction with no upgrade target, and a road being
        /// deconstructed cancels the deconstruction.
        /// </summary>
        public void DeconstructButtonClicked(RoadDeconstructButton button)
        {
            if (button.CanProcess)
            {
                switch (_road.CurrentState)
                {
                    case BaseRoad.State.Constructing:
                        _road.CancelConstructing();
                        break;
                    
                    case BaseRoad.State.Ready:
                        _road.StartDeconstructing(null);
                        break;
                    
                    case BaseRoad.State.Deconstructing:
                        _road.CancelDeconstructing();
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// An upgrade starts as a deconstruction that carries the button's target road. It is
        /// allowed only from the Ready state, and every other state throws.
        /// </summary>
        public void UpgradeButtonClicked(RoadUpgradeButton button)
        {
            if (button.CanProcess)
            {
                switch (_road.CurrentState)
                {
                    case BaseRoad.State.Ready:
                        _road.StartDeconstructing(button.Target);
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
