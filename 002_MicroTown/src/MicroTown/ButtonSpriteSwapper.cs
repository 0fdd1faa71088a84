/*
 * Switches a Button between named sprite sets. Each SpriteSetup entry pairs a Setup key with
 * normal, pressed and disabled sprites. Switch finds the entry for a key, puts its normal sprite
 * on the button's target Image and its other sprites into the button's SpriteState. Awake applies
 * defaultStep, so the button looks right before any other code calls Switch.
 */
using System.Collections.Generic;
using System.Linq;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class ButtonSpriteSwapper : MonoBehaviour
    {
        public enum Setup
        {
            None = 0,
            Normal = 1,
            Dimmed = 2,
            Highlighted = 3,
            Locked = 4,

            Error = 10,

            NormalAlt = 20,
            DimmedAlt = 21,
            HighlightedAlt = 22,
            LockedAlt = 23,
            ErrorAlt = 29
        }

        [System.Serializable]
        public class SpriteSetup
        {
            [ValidateNotDefault] public Setup setup;

            [ValidateNotNull] public Sprite normalSprite;
            [ValidateNotNull] public Sprite pressedSprite;
            [ValidateNotNull] public Sprite disabledSprite;
        }

        [ValidateNotNull, ChildGameObjectsOnly]
        public Button button;

        [ValidateNotDefault]
        public Setup defaultStep = Setup.Normal;

        /// <summary>
        /// Keys must be unique, because Switch takes the first matching entry.
        /// </summary>
        [ValidateAllValuesUnique(nameof(SpriteSetup.setup))]
        public List<SpriteSetup> setups;

        private void Awake()
        {
            Switch(defaultStep);
        }

        public void Switch(Setup newSetup)
        {
            // First throws InvalidOperationException when no entry has this key, so every Setup
            // passed in needs an entry in the list.
            var setup = setups.First(s => s.setup == newSetup);

            // The cast throws if the button's target graphic is not an Image.
            var imageTarget = (Image) button.targetGraphic;
            imageTarget.sprite = setup.normalSprite;
            // The SpriteState is replaced as a whole, so the selected sprite is cleared and no
            // selected-state sprite is shown.
            button.spriteState = new SpriteState
            {
                pressedSprite = setup.pressedSprite,
                disabledSprite = setup.disabledSprite,
                selectedSprite = null
            };
        }
    }
}
