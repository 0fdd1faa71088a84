/*
 * Shows the button on a building's inspection HUD that starts deconstruction or cancels the
 * current construction or deconstruction. Display picks the icon and fills a manual tooltip from
 * the building's state each time it is called, and records in CanProcess whether the button has an
 * action. Clicked plays a click sound and hands the button back to the owning inspection HUD.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

namespace MicroTown
{
    public class BuildingDeconstructButton : MonoBehaviour
    {
        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ButtonSpriteSwapper buttonSpriteSwapper;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public Image iconImage;

        /// <summary>
        /// There is one sprite per action (start deconstruction, cancel deconstruction, cancel
        /// construction) and a no-action sprite for when none applies.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull]
        public Sprite deconstructSprite;

        [OdinExtraAttributes.ValidateNotNull]
        public Sprite cancelDeconstructSprite;

        [OdinExtraAttributes.ValidateNotNull]
        public Sprite cancelConstructSprite;

        [OdinExtraAttributes.ValidateNotNull]
        public Sprite noActionSprite;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ManualTooltipProvider tooltipProvider;

        private BuildingHudInspection _owner;

        /// <summary>
        /// Set by Display, so the owner can read it on click to know whether an action is
        /// available.
        /// </summary>
        public bool CanProcess { get; private set; }

        public void Initialize(BuildingHudInspection owner)
        {
            _owner = owner;
        }

        public void Display(Building building)
        {
            // Only three cases qualify: Constructing, Deconstructing, or Ready with a
            // deconstructable definition. Any other state, or a Ready building that is not
            // deconstructable, gets the no-action display.
            CanProcess = building.CurrentState == BaseBuilding.State.Constructing || building.CurrentState == BaseBuilding.State.Deconstructing || (building.CurrentState == BaseBuilding.State.Ready && building.BuildingDefinition.deconstructable);

            string caption = "";
            string description = "";
            if (CanProcess)
            {
                switch (building.CurrentState)
                {
                    case BaseBuilding.State.Constructing:
                        caption = "Cancel Construction";
                        description += "Click to cancel construction of this building.";
                        // The sentence about the remaining building is added only once build
                        // progress has started.
                        if (building.BuildProgress.Started)
                        {
                            description += " The remaining building will be desconstructed. Some used materials will be reclaimed.";
                        }
                        iconImage.sprite = cancelConstructSprite;
                        break;
                    case BaseBuilding.State.Deconstructing:
                        caption = "Cancel Deconstruction";
                        description += "Click to cancel deconstruction of this building.";
                        if (building.BuildProgress.Started)
                        {
                            description += " The remaining building will be constructed.";
                        }
                        iconImage.sprite = cancelDeconstructSprite;
                        break;
                    case BaseBuilding.State.Ready:
                        caption = "Deconstruct";
                        description += "Click to begin deconstructing this building. A free villager will arrive to deconstruct this building.";
                        description += Environment.NewLine + Environment.NewLine;
                        // Reclaimable materials are listed only for buildings with a construction
                        // cost; otherwise the tooltip says nothing is returned.
                        if (building.BuildingDefinition.constructionCost != ConstructionCosts.ConstructionCost.None)
                        {
                            description += "Reclaimable materials: ";

                            // Each deconstruction material becomes a bullet such as "* 2 x
                            // [I=...]" under the heading.
                            for (var i = 0; i < building.BuildingDefinition.deconstructionMaterials.Count; i++)
                            {
                                (ItemDefinition item, int amount) = building.BuildingDefinition.deconstructionMaterials[i];

                                description += $"{Environment.NewLine}* {amount} x [I={item.designation}]";
                            }
                        }
                        else
                        {
                            description += "This building does not return any reclaimed construction materials.";
                        }
                        iconImage.sprite = deconstructSprite;
                        break;
                    default:
                        // This branch is not reached, because CanProcess admits only the three
                        // states handled above.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                caption = "Deconstruct";
                description += "This building cannot be desconstructed.";

                iconImage.sprite = noActionSprite;
            }

            // Caption and description are both passed through the codex formatter, which receives
            // the [I=...] markup written above.
            tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(caption), CodexManager.Instance.GetFormattedText(description));
        }

        [JetBrains.Annotations.UsedImplicitly]
        public void Clicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            // The click sound plays before the owner handles the click, even when CanProcess is
            // false.
            _owner.DeconstructButtonClicked(this);
        }
    }
}
