/*
 * Moves a value to a new one over a fixed switch time, holding at most one request queued behind
 * the switch in progress. Switch records requests. ManagedUpdate, called by the owner with the
 * elapsed time, counts the timer down, promotes NextValue to CurrentValue, and then moves any
 * queued value up to NextValue.
 */
using System;

public abstract class QuickCycler<T> {
    private enum  State { Idle, Switching, Queued }

    public T      CurrentValue  { get; private set; }
    public T      NextValue     { get; private set; }
    public T      QueuedValue   { get; private set; }
    public bool   Switching     => _state != State.Idle;
    /// <summary>
    /// Runs from 0 to 1 as the timer counts down; a duration of 2 with 0.5 s left gives 0.75.
    /// </summary>
    public float  SwitchProgress => 1 - (_timer / _switchDuration);

    private readonly float _switchDuration;
    private          State _state = State.Idle;
    private          float _timer;

    protected QuickCycler(T startingValue, float switchDuration) {
        // Must be positive, because SwitchProgress divides by it.
        if (switchDuration <= 0) throw new ArgumentOutOfRangeException(nameof(switchDuration));
        _switchDuration = switchDuration;
        CurrentValue  = startingValue;
    }

    public void Switch(T newValue) {
        switch (_state) {
            case State.Idle:
                if (Equals(newValue, CurrentValue)) return;

                NextValue = newValue;
                _state    = State.Switching;
                _timer    = _switchDuration;
                break;
            case State.Switching:
                if (Equals(newValue, NextValue)) return;
                QueuedValue = newValue;
                _state    = State.Queued;
                break;
            // A newer request simply overwrites the queued one, even if it equals NextValue or
            // CurrentValue.
            case State.Queued:
                QueuedValue = newValue;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void ManagedUpdate(float deltaTime) {
        switch (_state) {
            case State.Switching:
                _timer -= deltaTime;
                if (_timer <= 0) {
                    CurrentValue = NextValue;
                    _state       = State.Idle;
                }

                break;
            case State.Queued:
                _timer -= deltaTime;
                if (_timer <= 0) {
                    CurrentValue = NextValue;
                    NextValue    = QueuedValue;
                    _state       = State.Switching;
                    // The timer restarts at the full duration and leftover time is dropped, so one
                    // long frame completes at most one step.
                    _timer       = _switchDuration;
                }
                break;
            case State.Idle:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
