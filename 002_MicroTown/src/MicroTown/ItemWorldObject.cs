/*
 * Draws an item entity. Initialize binds an Item, draws it once and subscribes Refresh to the
 * item's changes. Dismantle undoes that subscription, and the pool hooks only clear the owner.
 * Refresh repositions the object, shows or hides the stack sprite by item state, then sorts it
 * again.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace MicroTown {
  public class ItemWorldObject : WorldObject, IPooledElement {
    [ValidateNotNull, ChildGameObjectsOnly]
    public Transform togglableContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer spriteRenderer;

    private Item _owner;

    public override Entity Owner => _owner;
    public Item ItemOwner => _owner;

    public void Created() {
    }

    public void Activated() {
    }

    public void Recycled() {
      _owner = null;
    }

    public bool ManagedUpdate(float deltaTime) {
      throw new InvalidOperationException("Tiles shouldn't be updated for performance reasons");
    }

    public void Initialize(Item owner) {
      _owner = owner;
      BaseInitialize();
      PrepareDisplay();
      Refresh(_owner);
      _owner.SomethingChanged += Refresh;
    }

    public void Dismantle() {
      _owner.SomethingChanged -= Refresh;
      _owner = null;
    }

    private void Refresh(Item item) {
      RePosition();
      switch (ItemOwner.CurrentState) {
        case Item.State.OnGround:
        case Item.State.CarriedByUnit:
        case Item.State.StockedAtBuildingAsInput:
        case Item.State.StockedAtBuildingAsOutput:
        case Item.State.StockedAtRoadAsMaterial: {
            // Only the item at sibling index 0 draws the stack, so a pile shows one sprite; items
            // stocked as storage never draw.
            if (item.SiblingIndex == 0) {
              togglableContainer.gameObject.SetActive(true);
              // The sprite index is the stack size capped at the maximum, minus one, so the stack
              // size must be at least 1. With a cap of 3, a stack of 5 uses stackSprites[2].
              var index = Mathf.Min(ItemDefinition.maxStackSize, item.StackSize) - 1;
              spriteRenderer.sprite = _owner.ItemDefinition.stackSprites[index];
            } else {
              togglableContainer.gameObject.SetActive(false);
            }
            break;
          }
        case Item.State.StockedAtBuildingAsStorage: {
            togglableContainer.gameObject.SetActive(false);
            break;
          }
        default:
          throw new ArgumentOutOfRangeException();
      }

      Sort();
    }

    private void PrepareDisplay() {
    }

    public static ItemWorldObject Create(ItemWorldObject prefab) {
      return BaseCreate(prefab);
    }
  }
}
