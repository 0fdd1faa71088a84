using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    /// <summary>
    /// Component that displays various information about a single possible road upgrade.
    /// </summary>
    public class RoadUpgradeButton : MonoBehaviour
    {
        /// <summary>
        /// The container for this button's displays.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RectTransform container;

        /// <summary>
        /// Sprite swapper for the button that triggers upgrade.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public ButtonSpriteSwapper buttonSpriteSwapper;

        /// <summary>
        /// The image to display as the action icon.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public Image iconImage;

        /// <summary>
        /// The sprite to show as the action icon.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull]
        public Sprite upgradeSprite;

        /// <summary>
        /// The road icon display.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public EntityIconDisplay iconDisplay;
        
        /// <summary>
        /// Provides tooltips for this button.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public ManualTooltipProvider tooltipProvider;

        /// <summary>
        /// Can this upgrade be processed?
        /// </summary>
        public bool CanProcess { get; private set; }

        /// <summary>
        /// Access for the target road definition.
        /// </summary>
        public RoadDefinition Target { get; private set; }

        /// <summary>
        /// The owner receives this button when it is clicked and decides what the upgrade does.
        /// </summary>
        private RoadHudInspection _owner;
        
        /// <summary>
        /// Initializes the display.
        /// </summary>
        /// <param name="owner">The owner of this display.</param>
        public void Initialize(RoadHudInspection owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Displays the specified upgrade target.
        /// </summary>
        /// <param name="road">The road the target is used for.</param>
        /// <param name="targetIndex">Index of the upgrade target.</param>
        public void Display(Road road, int targetIndex)
        {
            // CanProcess is reset first so a button that ends up hidden never reports a
            // processable upgrade from an earlier road.
            CanProcess = false;
            // Upgrades are only offered for a finished road, and only when the definition has an
            // upgrade target at this index; otherwise the button hides.
            if (road.CurrentState == BaseRoad.State.Ready && road.RoadDefinition.upgradeTargets.Count > targetIndex)
            {
                Target = DefinitionManager.Instance.roadDefinitions.GetDefinition(road.RoadDefinition.upgradeTargets[targetIndex]);
                // Whether the upgrade is available depends on the target's requirements for the
                // road's owner; unmet requirements hide the button.
                CanProcess = Target.requirements.Met(road.Owner);
                if (CanProcess)
                {
                    UGUIExtensions.Show(container);
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    iconDisplay.Display(Target);

                    var caption = "";
                    var description = "";

                    // The tooltip stacks the target's codex text, its cost, the click instruction
                    // and the materials reclaimed from the current road.
                    description += CodexManager.Instance.GetFormattedText(Target);
                    description += Environment.NewLine + Environment.NewLine;
                    if (Target.constructionCost != ConstructionCosts.ConstructionCost.None)
                    {
                        description += "Cost: ";
                        for (var i = 0; i < Target.constructionMaterials.Count; i++)
                        {
                            var (itemDefinition, amount) = Target.constructionMaterials[i];
                            description += CodexManager.Instance.GetFormattedText(Environment.NewLine + "* " + amount + " x [I=" + itemDefinition.designation + "]");
                        }
                    }
                    else
                    {
                        description += "This road does not require any construction materials.";
                    }
                    description += Environment.NewLine + Environment.NewLine;

                    // Only the Ready case can reach this switch because of the check above; the
                    // other listed states share the same text.
                    switch (road.CurrentState)
                    {
                        case BaseRoad.State.Constructing:
                        case BaseRoad.State.Ready:
                        case BaseRoad.State.Deconstructing:
                        {
                            caption += "Upgrade to [R=" + Target.designation + "]";
                            description += "Click to begin upgrading this road. A free villager will arrive to deconstruct this road and then construct the new one.";
                            iconImage.sprite = upgradeSprite;
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    description += Environment.NewLine + Environment.NewLine;
                    // Reclaimable materials are listed from the current road's definition, since
                    // deconstructing it comes first.
                    if (road.RoadDefinition.constructionCost != ConstructionCosts.ConstructionCost.None)
                    {
                        description += "Reclaimable materials: ";
                        for (var i = 0; i < road.RoadDefinition.deconstructionMaterials.Count; i++)
                        {
                            var (itemDefinition, amount) = road.RoadDefinition.deconstructionMaterials[i];
                            description += CodexManager.Instance.GetFormattedText(Environment.NewLine + "* " + amount + " x [I=" + itemDefinition.designation + "]");
                        }
                    }
                    else
                    {
                        description += "This road does not return any reclaimed construction materials.";
                    }

                    // Only the caption is formatted here; description parts were already formatted
                    // as they were added.
                    tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(caption), description, false);
                }
                else
                {
                    UGUIExtensions.Hide(container);
                }
            }
            else
            {
                UGUIExtensions.Hide(container);
            }
        }

        /// <summary>
        /// Called when the button is clicked.
        /// </summary>
        [UsedImplicitly]
        public void Clicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            // The click is forwarded with this button so the owner can read Target and CanProcess.
            _owner.UpgradeButtonClicked(this);
        }
    }
}
