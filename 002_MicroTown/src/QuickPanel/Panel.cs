/*
 * Base class for a UI panel driven by a four-step state machine (Closed, Opening, Open, Closing),
 * with a separate desired state that records the pending request. RequestOpening and
 * RequestClosing set the desired state and call ProcessDesiredState. ProcessDesiredState advances
 * at most two steps per call and waits on panelTweener before leaving Opening or Closing, so it
 * must be called again until the target is reached. SwitchState runs the subclass hook first and
 * then raises the matching event, which DefaultPanelBlocker subscribes to.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace QuickPanel
{
    public abstract class Panel : MonoBehaviour
    {
        public enum VisualLayer
        {
            Furthest = -20,
            Further = -10,
            Far = -5,
            Normal = 0,
            Close = 5,
            Closer = 10,
            Closest = 20,
        }
        
        public Modality modality;
        public enum Modality
        {
            Normal = 0,
            Modal = 10
        }

        public VisualLayer visualLayer;
        
        public enum InputAction
        {
            Left,
            Right,
            Up,
            Down,
            Sumbit,
            Cancel,
            Clear,
            Interface1,
            Interface2,
            Interface3,
        }

        public RectTransform RectTransform { get; private set; }
        
        public PanelTweener panelTweener;
        public PanelBlocker panelBlocker;
        /// <summary>
        /// FormerlySerializedAs lets data saved under the name blockingSetup load into this field.
        /// The BlockingSetup property returns this value unless a subclass overrides it.
        /// </summary>
        [FormerlySerializedAs("blockingSetup")] public PanelBlocker.BlockingSetup defaultBlockingSetup;
        [FormerlySerializedAs("fadingSetup")] public PanelFader.FadingSetup defaultFadingSetup;

        public bool preCreate;
        
        enum State
        {
            Closed = 0,
            Opening,
            Open,
            Closing,
        }

        enum DesiredState
        {
            None = 0,
            Closed,
            Open,
            OpenThenClose,
        }

        /// <summary>
        /// Both fields start at their zero values, Closed and None.
        /// </summary>
        State _currentState;
        DesiredState _desiredState;

        // API
        public abstract void Initialized();
        
        public virtual PanelBlocker.BlockingSetup BlockingSetup { get { return defaultBlockingSetup; } }
        public virtual PanelFader.FadingSetup FadingSetup { get { return defaultFadingSetup; } }

        protected abstract void Opening();
        protected abstract void Opened();

        /// <summary>
        /// An open request is accepted when nothing is pending, or when a close is queued behind an
        /// open, in which case the queued close is cancelled. It is refused while a close or an
        /// open is already pending.
        /// </summary>
        public bool RequestOpening()
        {
            switch (_desiredState)
            {
                case DesiredState.None:
                    SwitchDesiredState(DesiredState.Open);
                    return true;
                case DesiredState.OpenThenClose:
                    SwitchDesiredState(DesiredState.Open);
                    return true;
                case DesiredState.Closed:
                    return false;
                case DesiredState.Open:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// A close requested while an open is pending becomes OpenThenClose, so the panel finishes
        /// opening before it closes. The method returns true even when the panel is already Closed,
        /// because the request is accepted and cleared at once.
        /// </summary>
        public bool RequestClosing()
        {
            switch (_desiredState)
            {
                case DesiredState.None:
                    SwitchDesiredState(DesiredState.Closed);
                    return true;
                case DesiredState.Open:
                    SwitchDesiredState(DesiredState.OpenThenClose);
                    return true;
                case DesiredState.Closed:
                    return false;
                case DesiredState.OpenThenClose:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public abstract void ManagedUpdate(float deltaTime);
        
        protected abstract void Closing();
        protected abstract void Closed();
        
        public event PanelAction PanelClosing;
        public event PanelAction PanelClosed;
        public event PanelAction PanelOpening;
        public event PanelAction PanelOpened;
        
        // Base API
        public void BaseInitialized()
        {
            RectTransform = GetComponent<RectTransform>();
        }
        
        // Useful helpers
        void SwitchState(State newState)
        {
            // The desired state is cleared before hooks and events run. A handler that calls
            // RequestOpening or RequestClosing therefore sees None, and its request is accepted.
            _currentState = newState;
            if (DesiredStateMatchesState())
            {
                _desiredState = DesiredState.None;
            }
            switch (_currentState)
            {
                case State.Closed:
                    Closed();
                    PanelClosed?.Invoke(this);
                    break;
                case State.Opening:
                    Opening();
                    PanelOpening?.Invoke(this);
                    break;
                case State.Open:
                    Opened();
                    PanelOpened?.Invoke(this);
                    break;
                case State.Closing:
                    Closing();
                    PanelClosing?.Invoke(this);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        bool DesiredStateMatchesState()
        {
            switch (_desiredState)
            {
                case DesiredState.None:
                    return false;
                case DesiredState.Closed:
                    return _currentState == State.Closed;
                case DesiredState.Open:
                    return _currentState == State.Open;
                case DesiredState.OpenThenClose:
                    return _currentState == State.Open;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        void SwitchDesiredState(DesiredState newDesiredState)
        {
            _desiredState = newDesiredState;
            // A request that is already satisfied, such as Open on an open panel, is cleared here
            // with no state change and no event.
            if (DesiredStateMatchesState())
            {
                _desiredState = DesiredState.None;
                return;
            }
            ProcessDesiredState();
        }

        internal void ProcessDesiredState()
        {
            // Example, an open request on a closed panel: the first call enters Opening and starts
            // the open tween. The else branch is skipped, so Open is only reached on a later call
            // that finds OpenTweenFinished true, and that call also clears the request.
            if (_desiredState == DesiredState.Open || _desiredState == DesiredState.OpenThenClose)
            {
                if (_currentState == State.Closed)
                {
                    SwitchState(State.Opening);
                    panelTweener.Opening();
                }
                else if (_currentState == State.Opening && panelTweener.OpenTweenFinished())
                {
                    if (_desiredState == DesiredState.Open)
                    {
                        SwitchState(State.Open);
                    }
                    else
                    {
                        // A queued close skips Open entirely, so no Opened hook or PanelOpened
                        // event fires. The Closed block below is not an else, so the same call
                        // reaches Closed when CloseTweenFinished is already true.
                        _desiredState = DesiredState.Closed;
                        SwitchState(State.Closing);
                        panelTweener.Closing();
                    }
                }
            }
            
            if (_desiredState == DesiredState.Closed)
            {
                if (_currentState == State.Open)
                {
                    SwitchState(State.Closing);
                    panelTweener.Closing();
                }
                else if (_currentState == State.Closing && panelTweener.CloseTweenFinished())
                {
                    SwitchState(State.Closed);
                }
            }
        }
    }
}
