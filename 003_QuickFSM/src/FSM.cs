/*
 * Runs a finite state machine over a value type such as an enum, keying every state in
 * dictionaries by its ToInt32 value. Callers register entry, exit and update callbacks,
 * per-transition switch callbacks and per-transition switch conditions through chainable methods,
 * then call Update repeatedly. Each Update starts the machine if needed and polls the current
 * state's conditions before and/or after the update callback, as switchTiming decides. Every
 * switch runs exit, switch and entry callbacks in that order. Stop sends the exit callback but
 * keeps the current state, so a later Start re-enters it.
 */
using System;
using System.Collections.Generic;

namespace QuickFSM {
    /// <summary>
    /// Chooses when Update polls switch conditions: before the update callback, after it, at both
    /// points, or after it only when the earlier poll made no switch.
    /// </summary>
    public enum FSMSwitchTiming {
        BeforeUpdate,
        AfterUpdate,
        BeforeAndAfterUpdate,
        BeforeOrAfterUpdate
    }

    public class FSM<T> where T : struct, IConvertible
    {
        public delegate void StateUpdateEvent();
        public delegate void StateEntryEvent();
        public delegate void StateExitEvent();
        public delegate void StateSwitchEvent();
        public delegate bool StateSwitchCondition();

        public FSMSwitchTiming switchTiming = FSMSwitchTiming.BeforeUpdate;
        /// <summary>
        /// When true, a switch is followed by polling the new state's conditions again in the same
        /// attempt, so A to B to C can happen in one call; the loop ends only once no condition of
        /// the current state returns true.
        /// </summary>
        public bool allowMultipleSwitchesPerUpdate = true;
        /// <summary>
        /// When true, the current state's update callback is sent before a switch if no update has
        /// been sent since start, or if an earlier switch in the same attempt already happened, so
        /// each intermediate state in a chain also gets an update.
        /// </summary>
        public bool forceUpdateBetweenMultipleSwitches = false;
        /// <summary>
        /// Set by every update dispatch and cleared by Stop; read only by AttemptStateSwitch.
        /// </summary>
        private bool _updatedOnce = false;

        protected T _CurrentState { get; private set; }
        protected bool _Started { get; private set; }

        /// <summary>
        /// Each state has at most one callback of each kind, because Dictionary.Add throws on a
        /// second registration for the same state. States with equal ToInt32 values share one
        /// entry.
        /// </summary>
        private readonly Dictionary<int, StateUpdateEvent> _updateCallbacks = new Dictionary<int, StateUpdateEvent>();
        private readonly Dictionary<int, StateEntryEvent> _entryCallbacks = new Dictionary<int, StateEntryEvent>();
        private readonly Dictionary<int, StateExitEvent> _exitCallbacks = new Dictionary<int, StateExitEvent>();
        /// <summary>
        /// The outer key is the source state and the inner key is the target state.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, StateSwitchCondition>> _switchChecks = new Dictionary<int, Dictionary<int, StateSwitchCondition>>();
        private readonly Dictionary<int, Dictionary<int, StateSwitchEvent>> _switchCallbacks = new Dictionary<int, Dictionary<int, StateSwitchEvent>>();


        public FSM(T defaultState) {
            this._CurrentState = defaultState;
        }

        /// <summary>
        /// Sends the current state's entry callback only on the first call after construction or
        /// Stop; returns this for chaining.
        /// </summary>
        public FSM<T> Start() {
            if (!this._Started) {
                this._Started = true;
                SendEntryCallback();
            }
            return this;
        }

        public void Update() {
            if (!this._Started) {
                Start();
            }

            bool switchMade = false;
            if (this.switchTiming != FSMSwitchTiming.AfterUpdate) {
                switchMade = AttemptStateSwitch();
            }

            // Runs for whichever state is current after the first poll.
            SendUpdateCallback();

            if (this.switchTiming == FSMSwitchTiming.AfterUpdate || this.switchTiming == FSMSwitchTiming.BeforeAndAfterUpdate) {
                AttemptStateSwitch();
            } else if (this.switchTiming == FSMSwitchTiming.BeforeOrAfterUpdate && !switchMade) {
                AttemptStateSwitch();
            }
        }

        /// <summary>
        /// Does nothing if not started; _CurrentState is left as is.
        /// </summary>
        public void Stop() {
            if (!this._Started) {
                return;
            }
            SendExitCallback();
            this._Started = false;
            this._updatedOnce = false;
        }

        public FSM<T> OnUpdate(T state, StateUpdateEvent action) {
            _updateCallbacks.Add(state.ToInt32(null), action);
            return this;
        }

        public FSM<T> OnEntry(T state, StateEntryEvent action) {
            _entryCallbacks.Add(state.ToInt32(null), action);
            return this;
        }

        public FSM<T> OnExit(T state, StateExitEvent action) {
            _exitCallbacks.Add(state.ToInt32(null), action);
            return this;
        }

        /// <summary>
        /// Creates the inner dictionary for state1 on first use; a second callback for the same
        /// pair throws.
        /// </summary>
        public FSM<T> OnSwitch(T state1, T state2, StateSwitchEvent action) {
            var prevState = state1.ToInt32(null);
            var nextState = state2.ToInt32(null);
            Dictionary<int, StateSwitchEvent> nextStates;
            if (_switchCallbacks.TryGetValue(prevState, out nextStates)) {
                nextStates.Add(nextState, action);
            } else {
                _switchCallbacks.Add(prevState, new Dictionary<int, StateSwitchEvent> { { nextState, action } });
            }

            return this;
        }

        public FSM<T> CheckSwitch(T state1, T state2, StateSwitchCondition action) {
            var prevState = state1.ToInt32(null);
            var nextState = state2.ToInt32(null);
            Dictionary<int, StateSwitchCondition> nextStates;
            if (_switchChecks.TryGetValue(prevState, out nextStates)) {
                nextStates.Add(nextState, action);
            } else {
                _switchChecks.Add(prevState, new Dictionary<int, StateSwitchCondition> { { nextState, action } });
            }

            return this;
        }

        /// <summary>
        /// Exit runs while the old state is still current, so exit callbacks see it; the switch
        /// callback is looked up by both states, and entry runs for the new one. No condition is
        /// checked here.
        /// </summary>
        protected void SwitchState(T nextState) {
            SendExitCallback();
            var prevState = _CurrentState;
            _CurrentState = nextState;
            SendSwitchCallback(prevState, _CurrentState);
            SendEntryCallback();
        }

        /// <summary>
        /// Returns true if at least one switch happened. Conditions are tried in the inner
        /// dictionary's enumeration order, and the first one returning true wins.
        /// </summary>
        protected bool AttemptStateSwitch() {
            // Do a potential switch
            var nextStateSwitch = false;
            bool didSwitch;

            do {
                didSwitch = false;
                Dictionary<int, StateSwitchCondition> nextStates;
                if (_switchChecks.TryGetValue(_CurrentState.ToInt32(null), out nextStates)) {
                    foreach (var kvp in nextStates) {
                        if (kvp.Value.Invoke()) {
                            // Perform a regular update, if NOT performed between state switches
                            if (this.forceUpdateBetweenMultipleSwitches && (!this._updatedOnce || nextStateSwitch)) {
                                SendUpdateCallback();
                            }

                            // The int key is boxed and unboxed back to T.
                            SwitchState((T)(object)kvp.Key);
                            didSwitch = true;
                            nextStateSwitch = true;
                            break;
                        }
                    }
                }
            } while (this.allowMultipleSwitchesPerUpdate && didSwitch);

            return nextStateSwitch;
        }

        private void SendUpdateCallback() {
            this._updatedOnce = true;
            StateUpdateEvent stateUpdateEvent;
            if (_updateCallbacks.TryGetValue(_CurrentState.ToInt32(null), out stateUpdateEvent)) {
                stateUpdateEvent.Invoke();
            }
        }

        private void SendEntryCallback() {
            StateEntryEvent stateEntryEvent;
            if (_entryCallbacks.TryGetValue(_CurrentState.ToInt32(null), out stateEntryEvent)) {
                stateEntryEvent.Invoke();
            }
        }

        private void SendExitCallback() {
            StateExitEvent stateExitEvent;
            if (_exitCallbacks.TryGetValue(_CurrentState.ToInt32(null), out stateExitEvent)) {
                stateExitEvent.Invoke();
            }
        }

        private void SendSwitchCallback(T previousState, T currentState) {
            Dictionary<int, StateSwitchEvent> nextStates;
            StateSwitchEvent stateSwitchEvent;
            if (_switchCallbacks.TryGetValue(previousState.ToInt32(null), out nextStates) && nextStates.TryGetValue(currentState.ToInt32(null), out stateSwitchEvent)) {
                stateSwitchEvent.Invoke();
            }
        }

    }

    public class UncleanFSM<T> : FSM<T> where T : struct, IConvertible
    {
        public UncleanFSM(T defaultState) : base(defaultState) { }

        // Use this if you want to switch state without a switch check
        public void SwitchState(T newState) {
            base.SwitchState(newState);
        }

        /// <summary>
        /// Makes the switch poll public and discards whether a switch happened.
        /// </summary>
        public new void AttemptStateSwitch() { 
            base.AttemptStateSwitch(); 
        }

        /// <summary>
        /// Throws InvalidOperationException before Start or after Stop.
        /// </summary>
        public T CurrentState {
            get {
                if (!this._Started) { 
                    throw new InvalidOperationException("The FSM has not started yet");
                } 
                return _CurrentState;
            }
        }
    }
}
