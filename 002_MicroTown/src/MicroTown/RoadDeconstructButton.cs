/*
 * The single button of a road inspection panel that cancels construction, cancels deconstruction
 * or starts deconstruction, depending on the road's current state. Display chooses the icon and
 * builds a fixed tooltip for that state, including the materials that deconstruction gives back.
 * Clicked plays the click sound and passes the button to the owning panel, which runs the action
 * matching the road's state.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class RoadDeconstructButton : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public ButtonSpriteSwapper buttonSpriteSwapper;

        [ValidateNotNull, ChildGameObjectsOnly]
        public Image iconImage;

        [ValidateNotNull]
        public Sprite deconstructSprite;

        [ValidateNotNull]
        public Sprite cancelDeconstructSprite;

        [ValidateNotNull]
        public Sprite cancelConstructSprite;

        [ValidateNotNull]
        public Sprite noActionSprite;

        [ValidateNotNull, ChildGameObjectsOnly]
        public ManualTooltipProvider tooltipProvider;

        /// <summary>
        /// Read by the owner before it acts. Display sets it to true each time.
        /// </summary>
        public bool CanProcess { get; private set; }

        /// <summary>
        /// The panel that receives click events. It must be set through Initialize before the first
        /// click.
        /// </summary>
        private RoadHudInspection _owner;

        public void Initialize(RoadHudInspection owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The tooltip is set once here, not through callbacks, so it stays as built until Display
        /// runs again.
        /// </summary>
        public void Display(Road road)
        {
            CanProcess = true;

            string caption = "";
            string description = "";

            if (CanProcess)
            {
                switch (road.CurrentState)
                {
                    case BaseRoad.State.Constructing:
                        caption = "Cancel Construction";
                        description += "Click to cancel construction of this road.";
                        // A construction that has already started also mentions the part of the
                        // road already built.
                        if (road.BuildProgress.Started)
                        {
                            description += " The remaining road will be desconstructed.";
                        }

                        iconImage.sprite = cancelConstructSprite;
                        break;
                    
                    case BaseRoad.State.Deconstructing:
                        caption = "Cancel Deconstruction";
                        description += "Click to cancel deconstruction of this road and reconstruct.";
                        if (road.BuildProgress.Started)
                        {
                            description += " The remaining road will be constructed.";
                        }

                        iconImage.sprite = cancelDeconstructSprite;
                        break;
                    
                    case BaseRoad.State.Ready:
                        caption = "Deconstruct";
                        description += "Click to begin deconstructing this road. A free villager will arrive to deconstruct this road.";

                        iconImage.sprite = deconstructSprite;
                        break;

                    // States other than the three handled ones throw, matching the owner's click
                    // handling.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                description += Environment.NewLine + Environment.NewLine;

                // The material list is shown only for roads with a non-zero construction cost.
                // Free roads get the "no materials" sentence instead.
                if (road.RoadDefinition.constructionCost != 0)
                {
                    description += "Reclaimable materials: ";
                    
                    for (int i = 0; i < road.RoadDefinition.deconstructionMaterials.Count; i++)
                    {
                        var entry = road.RoadDefinition.deconstructionMaterials[i];
                        
                        // Each material tuple holds the item definition in Item1 and the count in
                        // Item2. Two stone, for example, becomes "* 2 x [I=stone]".
                        description += Environment.NewLine + "* " + entry.Item2 + " x " + "[I=" + entry.Item1.designation + "]";
                    }
                }
                else
                {
                    description += "This road does not return any reclaimed construction materials.";
                }
                
                tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(caption),
                    CodexManager.Instance.GetFormattedText(description));
            }
        }
        
        [UsedImplicitly]
        public void Clicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            
            // What the click does is decided by the owner from the road's state, not by this
            // button.
            _owner.DeconstructButtonClicked(this);
        }
    }
}
