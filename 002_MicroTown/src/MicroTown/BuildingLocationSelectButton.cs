/*
 * Button in the building inspection HUD that lets the player choose where the building works.
 * Display stores the building and sets the tooltip. A click plays the interface sound and hands
 * this button to the owner, which can read Building from it; Initialize must run before any click
 * so that _owner is set.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class BuildingLocationSelectButton : MonoBehaviour
    {
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform container;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ManualTooltipProvider tooltipProvider;
        
        public Building Building { get; private set; }

        private BuildingHudInspection _owner;

        public void Initialize(BuildingHudInspection owner)
        {
            _owner = owner;
        }

        public void Display(Building building)
        {
            Building = building;

            container.Show();

            var caption = "Select operation location";
            var description = "Click to select the center of the location where this building carries out its work. The building will work in its operation range around this location.";
            
            tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(caption, false), CodexManager.Instance.GetFormattedText(description, false));
        }
        
        /// <summary>
        /// Hides the button but leaves Building as it was.
        /// </summary>
        public void Clear()
        {
            container.Hide();
        }

        [UsedImplicitly]
        public void Clicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            
            _owner.LocationSelectButtonClicked(this);
        }
    }
}
