/*
 * Draws a Tile: a base sprite chosen by surface, six edge transition sprites, and separately
 * controlled border, ghost and overlay layers. Initialize binds the owner, places and sorts the
 * object, and draws the surface. It then clears border, ghosts and both overlays, so a pooled
 * object shows nothing left from its last tile. Refresh reruns on each SomethingChanged but
 * touches only the surface and transitions; border, ghosts and overlays change only through their
 * public setters.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using ValidateNotNull = OdinExtraAttributes.ValidateNotNullAttribute;

namespace MicroTown
{
    public class TileWorldObject : WorldObject, IPooledElement
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer spriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer borderSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer overlaySpriteRenderer;

        /// <summary>
        /// Ghost renderers hold preview sprites set by SetGhosts; a null sprite shows nothing.
        /// </summary>
        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer objectGhostSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer tileGhostSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer upRightTransitionSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer rightTransitionSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer downRightTransitionSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer downLeftTransitionSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer leftTransitionSpriteRenderer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public SpriteRenderer upLeftTransitionSpriteRenderer;

        [NotNull]
        private Tile _owner;

        /// <summary>
        /// Two overlay colour requests; primary takes precedence over secondary, and null means
        /// unset.
        /// </summary>
        private Color? _primaryOverlayColor;
        private Color? _secondaryOverlayColor;

        public override Entity Owner => _owner;
        [NotNull]
        public Tile TileOwner => _owner;

        public void Created() { }

        public void Activated() { }

        /// <summary>
        /// Unsubscribes before dropping the owner; the null check covers an object that was never
        /// initialized.
        /// </summary>
        public void Recycled()
        {
            if (_owner != null)
                _owner.SomethingChanged -= Refresh;
            _owner = null;
        }

        /// <summary>
        /// Tile objects are not updated per frame; calling this throws.
        /// </summary>
        public bool ManagedUpdate(float deltaTime) => throw new InvalidOperationException("Tiles shouldn't be updated for performance reasons");

        public void Initialize([NotNull] Tile owner)
        {
            // Set first because BaseInitialize reads Owner for position and sorting order.
            _owner = owner;

            BaseInitialize();
            PrepareDisplay();
            Refresh();
            ClearBorder();
            ClearGhosts();
            ClearPrimaryOverlay();
            ClearSecondaryOverlay();

            _owner.SomethingChanged += Refresh;
        }

        private void Refresh()
        {
            switch(_owner.CurrentSurface)
            {
                case TileSurface.Normal:
                    // Variant indexes the definition's sprite array, so it must lie within its
                    // bounds.
                    spriteRenderer.sprite = _owner.TileDefinition.sprites[_owner.Variant];
                    break;
                case TileSurface.Tilled:
                    spriteRenderer.sprite = _owner.TileDefinition.tilledSprite;
                    break;
                // Any surface other than Normal or Tilled throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            ShowTransition(upRightTransitionSpriteRenderer, _owner.UpRightTransitioning, _owner.UpRightTransitionSprite);
            ShowTransition(rightTransitionSpriteRenderer, _owner.RightTransitioning, _owner.RightTransitionSprite);
            ShowTransition(downRightTransitionSpriteRenderer, _owner.DownRightTransitioning, _owner.DownRightTransitionSprite);
            ShowTransition(downLeftTransitionSpriteRenderer, _owner.DownLeftTransitioning, _owner.DownLeftTransitionSprite);
            ShowTransition(leftTransitionSpriteRenderer, _owner.LeftTransitioning, _owner.LeftTransitionSprite);
            ShowTransition(upLeftTransitionSpriteRenderer, _owner.UpLeftTransitioning, _owner.UpLeftTransitionSprite);
        }

        private void ShowTransition(SpriteRenderer transitionSpriteRenderer, bool transitioning, Sprite sprite)
        {
            if (transitioning)
            {
                transitionSpriteRenderer.Show(sprite);
            }
            else
            {
                transitionSpriteRenderer.Hide();
            }
        }

        /// <summary>
        /// The tile ghost defaults to null, so passing one sprite also clears any tile ghost.
        /// </summary>
        public void SetGhosts([CanBeNull] Sprite objectGhostSprite, [CanBeNull] Sprite tileGhostSprite = null)
        {
            objectGhostSpriteRenderer.sprite = objectGhostSprite;
            tileGhostSpriteRenderer.sprite = tileGhostSprite;
        }

        public void ClearGhosts()
        {
            objectGhostSpriteRenderer.sprite = null;
            tileGhostSpriteRenderer.sprite = null;
        }

        public void SetBorder(Sprite sprite, Color color)
        {
            borderSpriteRenderer.sprite = sprite;
            borderSpriteRenderer.color = color;
        }

        /// <summary>
        /// Only the sprite is cleared; the colour stays until the next SetBorder overwrites it.
        /// </summary>
        public void ClearBorder()
        {
            borderSpriteRenderer.sprite = null;
        }

        public void SetPrimaryOverlay(Color color)
        {
            _primaryOverlayColor = color;
            UpdateOverlayColor();
        }

        public void ClearPrimaryOverlay()
        {
            _primaryOverlayColor = null;
            UpdateOverlayColor();
        }

        public void SetSecondaryOverlay(Color color)
        {
            _secondaryOverlayColor = color;
            UpdateOverlayColor();
        }

        public void ClearSecondaryOverlay()
        {
            _secondaryOverlayColor = null;
            UpdateOverlayColor();
        }

        /// <summary>
        /// Primary wins over secondary; with neither set, white at zero alpha hides the overlay.
        /// Example: primary red and secondary green give red, and clearing primary then shows
        /// green.
        /// </summary>
        private void UpdateOverlayColor()
        {
            overlaySpriteRenderer.color = _primaryOverlayColor ?? _secondaryOverlayColor ?? new Color(1f, 1f, 1f, 0f);
        }

        private void PrepareDisplay()
        {
        }

        /// <summary>
        /// Instantiates a new copy of the prefab; it needs Initialize before it shows a tile.
        /// </summary>
        public static TileWorldObject Create(TileWorldObject prefab) => WorldObject.BaseCreate(prefab);
    }
}
