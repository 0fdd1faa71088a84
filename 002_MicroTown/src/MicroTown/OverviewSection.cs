/*
 * A single row of an overview HUD panel: a formatted label with a status icon and its own tooltip.
 * The owner supplies the tooltip callbacks through Initialize. Display shows the row, and Hide
 * collapses it. The IconDesignation value picks which of five sprites is shown.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class OverviewSection : MonoBehaviour
    {
        /// <summary>
        /// Status levels that GetIconFor maps one-to-one onto the sprite fields below.
        /// </summary>
        public enum IconDesignation
        {
            Normal,
            Good,
            Bad,
            Horrible,
            Great
        }

        #region Fields

        public Requirements requirements;
        
        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform container;

        [ValidateNotNull, ChildGameObjectsOnly]
        public Image iconImage;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI text;

        [ValidateNotNull, ChildGameObjectsOnly]
        public CallbackTooltipProvider tooltip;

        /// <summary>
        /// Only the normal sprite is checked by the inspector validation. The other four may be
        /// left unassigned.
        /// </summary>
        [ValidateNotNull]
        public Sprite normalIconSprite;

        public Sprite goodIconSprite;

        public Sprite greatIconSprite;

        public Sprite badIconSprite;

        public Sprite horribleIconSprite;

        #endregion

        private OverviewHudPanel _owner;

        /// <summary>
        /// The owner's callbacks are called lazily whenever the tooltip opens, so they can show
        /// live values.
        /// </summary>
        public void Initialize(OverviewHudPanel owner, Func<string> captionCallback,
            Func<string> descriptionCallback)
        {
            _owner = owner;
            
            tooltip.SetCallbacks(captionCallback, descriptionCallback);
        }

        public void Display(string label, IconDesignation icon)
        {
            // The container is shown again each time, which undoes an earlier Hide.
            container.Show();
            this.text.text = CodexManager.Instance.GetFormattedText(label);
            iconImage.sprite = GetIconFor(icon);
        }

        public void Hide()
        {
            container.Hide();
        }

        private Sprite GetIconFor(IconDesignation icon)
        {
            switch (icon)
            {
                case IconDesignation.Normal:
                    return normalIconSprite;
                case IconDesignation.Good:
                    return goodIconSprite;
                case IconDesignation.Great:
                    return greatIconSprite;
                case IconDesignation.Bad:
                    return badIconSprite;
                case IconDesignation.Horrible:
                    return horribleIconSprite;
                default:
                    // A value outside the five defined designations, for example one cast from an
                    // integer, throws instead of showing a default icon.
                    throw new ArgumentOutOfRangeException(nameof(icon), icon, null);
            }
        }
    }
}
