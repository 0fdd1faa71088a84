/*
 * Draws a building entity in the world and keeps the picture in step with it. The pool hooks come
 * first: Created builds a fixed set of effect slots and an extras holder once, Activated readies
 * the effects, and Recycled clears them and detaches from the owner. Initialize binds a Building,
 * draws it once through Refresh and then subscribes, so later owner changes redraw it and effect
 * bursts reach every slot. Refresh picks sprites, shadow and extras by the owner's construction
 * state, then feeds the owner's effects into the slots and toggles the issue icon.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MicroTown {
  public class BuildingWorldObject : WorldObject, IPooledElement {
    [Space]
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer spriteRenderer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer extraSpriteRenderer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer shadowSpriteRenderer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public List<SpriteRenderer> sideSpriteRenderers;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Transform effectContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public Transform extrasContainer;
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer issueIconRenderer;

    private Building _owner;
    /// <summary>
    /// Fixed set of effect slots, maxEffects long, built once in Created and reused across
    /// recycling.
    /// </summary>
    private List<EffectUser> _effects;
    private WorldObjectExtras _worldObjectExtras;

    public override Entity Owner => _owner;
    public Building BuildingOwner => _owner;

    public void Created() {
      _effects = new List<EffectUser>();
      for (var i = 0; i < maxEffects; i++) {
        _effects.Add(new EffectUser(effectContainer));
      }
      _worldObjectExtras = new WorldObjectExtras(extrasContainer);
    }

    public void Activated() {
      foreach (var effect in _effects) {
        effect.Prepare();
      }
    }

    /// <summary>
    /// Unsubscribing here stops a pooled object from reacting to a building it no longer shows; the
    /// null check covers a recycle with no prior Initialize.
    /// </summary>
    public void Recycled() {
      foreach (var effect in _effects) {
        effect.Clear();
      }
      _worldObjectExtras.Recycle();
      if (_owner != null) {
        _owner.SomethingChanged -= Refresh;
        _owner.EffectBurstTriggered -= OnEffectBurst;
      }
      _owner = null;
    }

    /// <summary>
    /// Does no work; redraws are driven by the owner's events instead.
    /// </summary>
    public bool ManagedUpdate(float deltaTime) {
      return false;
    }

    /// <summary>
    /// Order matters: the owner is stored and the base set up before the first Refresh reads them,
    /// and the events are hooked only after that first draw.
    /// </summary>
    public void Initialize([NotNull] Building owner) {
      _owner = owner;
      BaseInitialize();
      PrepareDisplay();
      MouseLeft();
      Refresh();
      _owner.SomethingChanged += Refresh;
      _owner.EffectBurstTriggered += OnEffectBurst;
    }

    public void MouseLeft() {
    }

    public void MouseOver(Color outlineColor) {
    }

    /// <summary>
    /// While constructing, only the construction sprite shows. While deconstructing, the full
    /// building and its shadow stay until progress starts, and after that only the deconstruction
    /// sprite remains. Ready shows all sprites, the shadow and the definition's extra object, and
    /// extras are cleared in the other two states.
    /// </summary>
    private void Refresh() {
      switch (_owner.CurrentState) {
        case BaseBuilding.State.Constructing:
          extraSpriteRenderer.Show(_owner.BuildingDefinition.constructionSprite);
          ShowConstructionSprites();
          HideShadowSprite();
          _worldObjectExtras.Clear();
          break;
        case BaseBuilding.State.Deconstructing:
          extraSpriteRenderer.Show(_owner.BuildingDefinition.deconstructionSprite);
          if (!_owner.BuildProgress.Started) {
            ShowFullSprites();
            ShowShadowSprite();
          } else {
            HideMainSprites();
            HideShadowSprite();
          }
          _worldObjectExtras.Clear();
          break;
        case BaseBuilding.State.Ready:
          ShowFullSprites();
          ShowExtraSprite();
          ShowShadowSprite();
          _worldObjectExtras.Show(_owner.BuildingDefinition.extraWorldObject);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      // Effects fill the slots in order, and slots past the owner's effect count (or all slots
      // when there are none) get null. The owner must not report more effects than there are
      // slots. For example, two effects with three slots gives effects to slots 0 and 1 and null
      // to slot 2.
      var buildingEffects = _owner.GetEffects();
      if (buildingEffects != null) {
        for (var i = 0; i < buildingEffects.Count; i++) {
          _effects[i].Apply(buildingEffects[i], _owner.Operated);
        }
        for (var i = buildingEffects.Count; i < _effects.Count; i++) {
          _effects[i].Apply(null, false);
        }
      } else {
        for (var i = 0; i < _effects.Count; i++) {
          _effects[i].Apply(null, false);
        }
      }
      issueIconRenderer.Toggle(_owner.Issues.Any);
    }

    private void OnEffectBurst() {
      foreach (var effect in _effects) {
        effect.Burst();
      }
    }

    private void ShowFullSprites() {
      var buildingDefinition = _owner.BuildingDefinition;
      // Plain buildings use ShowMainSprite. Sided buildings with embed sprites pick one by
      // embedded amount: an amount of 2 shows embedSprites[1], and 0 hides the main renderer.
      // Other sided buildings have no main sprite.
      if (!buildingDefinition.sided) {
        ShowMainSprite(buildingDefinition);
      } else if (buildingDefinition.embedCapacity > 0 && buildingDefinition.embedSprites.Count > 0) {
        if (_owner.EmbededAmount == 0) {
          spriteRenderer.gameObject.SetActive(false);
        } else {
          spriteRenderer.Show(buildingDefinition.embedSprites[_owner.EmbededAmount - 1]);
        }
      } else {
        spriteRenderer.gameObject.SetActive(false);
      }
      // A side sprite shows only where that side has no connection. The right side is raised 3
      // units when down-right is not connected, and the left side when down-left is not connected.
      if (buildingDefinition.sided) {
        ShowSideSprite(0, _owner.UpRightConnected);
        ShowSideSprite(1, _owner.RightConnected, !_owner.DownRightConnected);
        ShowSideSprite(2, _owner.DownRightConnected);
        ShowSideSprite(3, _owner.DownLeftConnected);
        ShowSideSprite(4, _owner.LeftConnected, !_owner.DownLeftConnected);
        ShowSideSprite(5, _owner.UpLeftConnected);
      } else {
        foreach (var sideSpriteRenderer in sideSpriteRenderers) {
          sideSpriteRenderer.gameObject.SetActive(false);
        }
      }
    }

    /// <summary>
    /// The step sprite wins first, but only when Ready and set to replace. The current animation
    /// frame comes next, then the definition's static sprite. A null sprite falls through to the
    /// next choice.
    /// </summary>
    private void ShowMainSprite(BuildingDefinition definition) {
      if (BuildingOwner.CurrentState == BaseBuilding.State.Ready
          && definition.stepSpriteUsage == BuildingDefinition.StepSpriteUsage.ReplaceMainSprite) {
        var stepSprite = BuildingOwner.GetStepSprite();
        if (stepSprite != null) {
          spriteRenderer.ShowSpriteOrHide(stepSprite);
          return;
        }
      }
      if (definition.animationSpriteUsage == BuildingDefinition.AnimationSpriteUsage.ReplaceMainSprite) {
        var animationSprite = _owner.QuickAnimator.CurrentSprite;
        if (animationSprite != null) {
          spriteRenderer.ShowSpriteOrHide(animationSprite);
          return;
        }
      }
      spriteRenderer.ShowSpriteOrHide(definition.sprite);
    }

    /// <summary>
    /// Animation takes precedence over step sprites for the extra renderer; if neither adds an
    /// extra sprite, it is hidden.
    /// </summary>
    private void ShowExtraSprite() {
      if (_owner.BuildingDefinition.animationSpriteUsage == BuildingDefinition.AnimationSpriteUsage.AddExtraSprite) {
        extraSpriteRenderer.ShowSpriteOrHide(_owner.QuickAnimator.CurrentSprite);
      } else if (_owner.BuildingDefinition.stepSpriteUsage == BuildingDefinition.StepSpriteUsage.AddExtraSprite) {
        extraSpriteRenderer.ShowSpriteOrHide(BuildingOwner.GetStepSprite());
      } else {
        extraSpriteRenderer.Hide();
      }
    }

    private void ShowShadowSprite() {
      var setup = _owner.BuildingDefinition.shadowSetup;
      switch (setup) {
        case WorldObjectShadows.ShadowSetup.None:
          HideShadowSprite();
          break;
        case WorldObjectShadows.ShadowSetup.FromShapeTemplate:
          var worldObjectShadows = DefinitionManager.Instance.worldObjectShadows;
          var shadow = worldObjectShadows.GetShadow(_owner.BuildingDefinition.shadowShapeTemplate);
          shadowSpriteRenderer.Show(shadow);
          shadowSpriteRenderer.color = worldObjectShadows.color;
          break;
        // Custom leaves the shadow renderer as the prefab set it.
        case WorldObjectShadows.ShadowSetup.Custom:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void HideShadowSprite() {
      shadowSpriteRenderer.Hide();
    }

    private void HideMainSprites() {
      spriteRenderer.gameObject.SetActive(false);
      foreach (var sideSpriteRenderer in sideSpriteRenderers) {
        sideSpriteRenderer.gameObject.SetActive(false);
      }
    }

    private void ShowConstructionSprites() {
      // Every construction visuals value hides main and side sprites alike; an unknown value
      // throws.
      spriteRenderer.gameObject.SetActive(false);
      var visualsType = _owner.BuildingDefinition.constructionVisuals;
      switch (visualsType) {
        case BuildingDefinition.ConstructionVisuals.None:
        case BuildingDefinition.ConstructionVisuals.NoVisuals:
        case BuildingDefinition.ConstructionVisuals.RegularBuilding:
        case BuildingDefinition.ConstructionVisuals.SidedBuilding:
          foreach (var sideSpriteRenderer in sideSpriteRenderers) {
            sideSpriteRenderer.gameObject.SetActive(false);
          }
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void ShowSideSprite(int index, bool connected, bool shouldExtraOffset = false) {
      if (!connected) {
        sideSpriteRenderers[index].ShowSpriteOrHide(_owner.BuildingDefinition.sideSprites[index]);
        var extraY = shouldExtraOffset ? 3f : 0f;
        sideSpriteRenderers[index].transform.localPosition = new Vector3(0f, extraY, 0f);
      } else {
        sideSpriteRenderers[index].gameObject.SetActive(false);
      }
    }

    private void PrepareDisplay() {
    }

    public static BuildingWorldObject Create(BuildingWorldObject prefab) {
      return BaseCreate(prefab);
    }

    /// <summary>
    /// Read only in Created, so changing it later does not resize the effect slots.
    /// </summary>
    public int maxEffects = 3;
  }
}
