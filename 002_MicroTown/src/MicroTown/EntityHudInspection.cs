/*
 * Base for HUD panels that show one inspected entity with an icon, a caption and a description
 * text. Initialize binds the shared tooltip to the subclass's caption and description methods.
 * FinishUp removes that binding again.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace MicroTown
{
    public abstract class EntityHudInspection : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public EntityIconDisplay iconDisplay;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI captionText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI descriptionText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public CallbackTooltipProvider tooltipProvider;

        /// <summary>
        /// Subclasses that override this must call the base version, or the general tooltip never
        /// gets its callbacks.
        /// </summary>
        public virtual void Initialize()
        {
            tooltipProvider.SetCallbacks(GetGeneralTooltipCaption, GetGeneralTooltipDescription);
        }

        public virtual void FinishUp()
        {
            tooltipProvider.CancelCallbacks();
        }

        protected abstract string GetGeneralTooltipCaption();
        protected abstract string GetGeneralTooltipDescription();
    }
}
