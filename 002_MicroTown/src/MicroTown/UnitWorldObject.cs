/*
 * Draws a Unit as its animator's current frame and follows it: every SomethingChanged copies
 * QuickAnimator.CurrentSprite, clears the carried-item sprite, then repositions and re-sorts the
 * object. Initialize binds the owner before BaseInitialize reads it, subscribes, and draws once
 * straight away; Recycled unsubscribes and drops the owner.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class UnitWorldObject : WorldObject, IPooledElement
    {
        [ValidateNotNull]
        public SpriteRenderer spriteRenderer;

        [ValidateNotNull]
        public SpriteRenderer itemSpriteRenderer;

        [NotNull]
        private Unit _owner;

        public override Entity Owner => _owner;
        [NotNull]
        public Unit UnitOwner => _owner;

        public void Created() { }

        public void Activated() { }

        public void Recycled()
        {
            if (_owner != null)
                _owner.SomethingChanged -= Refresh;
            _owner = null;
        }

        public bool ManagedUpdate(float deltaTime) => throw new InvalidOperationException("Tiles shouldn't be updated for performance reasons");

        public void Initialize([NotNull] Unit owner)
        {
            _owner = owner;

            BaseInitialize();
            PrepareDisplay();

            _owner.SomethingChanged += Refresh;
            Refresh();
        }

        private void Refresh()
        {
            spriteRenderer.sprite = _owner.QuickAnimator.CurrentSprite;
            // The item renderer is emptied on every refresh, so no carried item shows here.
            itemSpriteRenderer.sprite = null;

            RePosition();
            Sort();
        }

        private void PrepareDisplay()
        {
        }

        public static UnitWorldObject Create(UnitWorldObject prefab) => WorldObject.BaseCreate(prefab);
    }
}
