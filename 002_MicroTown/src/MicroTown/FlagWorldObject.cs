/*
 * Animates a flag that cycles through flying, falling, hanging and rising. Initialize builds a
 * QuickAnimator from the setup, subscribes so every animator change copies its current sprite to
 * the renderer, and starts in Flying. ManagedUpdate advances a state timer and switches state when
 * each duration passes: 3 s flying, fallTime, 2 s hanging, then riseTime. Only after that does it
 * update the animator.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MicroTown {
  public class FlagWorldObject : ExtraWorldObject {
    [ValidateNotNull, ChildGameObjectsOnly]
    public SpriteRenderer spriteRenderer;

    public AnimationSetup animationSetup;

    [ValidatePositive]
    public float fallTime;
    [ValidatePositive]
    public float riseTime;

    private QuickAnimator _animator;
    private State _state;
    private float _stateTimer;

    public override void Initialize() {
      _animator = new QuickAnimator(animationSetup);
      _animator.SomethingChanged += OnSomethingInAnimatorChanged;
      SwitchState(State.Flying);
    }

    public override void ManagedUpdate(float deltaTime) {
      // Overshoot carries over: each switch subtracts the finished duration and the loop checks
      // again, so one long frame can pass several states. E.g. Flying at 2.5 s with a 1 s frame
      // and fallTime 0.4 reaches 3.5, switches to Falling with 0.5 left, then to Hanging with 0.1
      // left.
      _stateTimer += deltaTime;
      bool recalculationNeeded;
      do {
        recalculationNeeded = false;
        switch (_state) {
          case State.Flying:
            if (_stateTimer > 3f) {
              SwitchState(State.Falling);
              _stateTimer -= 3f;
              recalculationNeeded = true;
            }
            break;
          case State.Falling:
            if (_stateTimer > fallTime) {
              SwitchState(State.Hanging);
              _stateTimer -= fallTime;
              recalculationNeeded = true;
            }
            break;
          case State.Hanging:
            if (_stateTimer > 2f) {
              SwitchState(State.Rising);
              _stateTimer -= 2f;
              recalculationNeeded = true;
            }
            break;
          case State.Rising:
            if (_stateTimer > riseTime) {
              SwitchState(State.Flying);
              _stateTimer -= riseTime;
              recalculationNeeded = true;
            }
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      } while (recalculationNeeded);
      _animator.ManagedUpdate(deltaTime);
    }

    /// <summary>
    /// Switching also redraws at once, so the sprite matches the new animation before the next
    /// animator update.
    /// </summary>
    private void SwitchState(State newState) {
      _state = newState;
      _animator.SwitchAnimation(GetStateAnimationName());
      Refresh();
    }

    private string GetStateAnimationName() {
      switch (_state) {
        case State.Flying:
          return "Flying";
        case State.Falling:
          return "Falling";
        case State.Hanging:
          return "Hanging";
        case State.Rising:
          return "Rising";
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void OnSomethingInAnimatorChanged() {
      Refresh();
    }

    private void Refresh() {
      spriteRenderer.sprite = _animator.CurrentSprite;
    }

    private enum State {
      Flying,
      Falling,
      Hanging,
      Rising,
    }
  }
}
