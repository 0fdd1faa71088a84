/*
 * Draws a prop entity with its sprite, its shadow and one effect slot. Created makes the effect
 * slot once, Activated readies it, and Recycled clears it and detaches from the owner. Initialize
 * binds a Prop, draws it once and subscribes, so owner changes redraw it and bursts reach the
 * effect.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace MicroTown {
  public class PropWorldObject : WorldObject, IPooledElement {
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer spriteRenderer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer shadowSpriteRenderer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Transform effectContainer;
    private Prop _owner;
    private EffectUser _effect;

    public override Entity Owner => _owner;
    public Prop PropOwner => _owner;

    public void Created() {
      _effect = new EffectUser(effectContainer);
    }

    public void Activated() {
      _effect.Prepare();
    }

    public void Recycled() {
      _effect.Clear();
      // The null check covers recycling an object that was never initialized, where there is
      // nothing to unsubscribe.
      if (_owner != null) {
        _owner.SomethingChanged -= Refresh;
        _owner.EffectBurstTriggered -= OnEffectBurst;
      }
      _owner = null;
    }

    public bool ManagedUpdate(float deltaTime) {
      throw new InvalidOperationException("Props shouldn't be updated for performance reasons");
    }

    public void Initialize(Prop owner) {
      _owner = owner;
      BaseInitialize();
      PrepareDisplay();
      Refresh();
      _owner.SomethingChanged += Refresh;
      _owner.EffectBurstTriggered += OnEffectBurst;
    }

    /// <summary>
    /// Each redraw pulls the sprite, the shadow for the current stage and the effect afresh from
    /// the owner, so nothing but the effect slot carries over between redraws.
    /// </summary>
    private void Refresh() {
      spriteRenderer.sprite = _owner.GetSprite();
      ShowShadowSprite();
      var propEffect = _owner.GetEffect();
      _effect.Apply(propEffect, _owner.Used);
    }

    private void PrepareDisplay() {
    }

    private void OnEffectBurst() {
      _effect.Burst();
    }

    private void ShowShadowSprite() {
      var setup = _owner.PropDefinition.shadowSetup;
      switch (setup) {
        case WorldObjectShadows.ShadowSetup.None:
          HideShadowSprite();
          break;
        case WorldObjectShadows.ShadowSetup.FromShapeTemplate:
          var worldObjectShadows = DefinitionManager.Instance.worldObjectShadows;
          // The shadow follows the prop's current Stage, which indexes shadowShapeTemplates, so
          // the definition needs a template for every stage the prop can reach. Custom leaves the
          // shadow renderer untouched.
          var shadow = worldObjectShadows.GetShadow(_owner.PropDefinition.shadowShapeTemplates[_owner.Stage]);
          shadowSpriteRenderer.Show(shadow);
          shadowSpriteRenderer.color = worldObjectShadows.color;
          break;
        case WorldObjectShadows.ShadowSetup.Custom:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void HideShadowSprite() {
      shadowSpriteRenderer.Hide();
    }

    public static PropWorldObject Create(PropWorldObject prefab) {
      return BaseCreate(prefab);
    }
  }
}
