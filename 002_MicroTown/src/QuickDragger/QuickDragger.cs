/*
 * Drives drag and drop with a state machine that Update advances once per frame. A press over a
 * draggable that allows dragging moves to Holding, and any other press moves to Ignoring until
 * release. Holding becomes Dragging once the pointer moves past dragThreshold. Dragging reparents
 * the container under previewContainer, shows the input blocker and highlights accepting targets.
 * On release the container goes back to its parent and the draggable under the pointer receives
 * Drop if it accepts. Draggables register themselves through the static Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuickDragger
{
    public class QuickDragger : MonoBehaviour
    {
        public RectTransform previewContainer;
        public RectTransform inputBlocker;
        /// <summary>
        /// Distance in screen pixels that a held press must strictly exceed before dragging starts.
        /// </summary>
        public float dragThreshold;
        public float dragPreviewScale = 1f;
        public Vector2 dropMargin;

        /// <summary>
        /// Holding means pressed on a draggable but not yet past the threshold. Ignoring means the
        /// press began elsewhere, and the dragger waits for release so that this press cannot start
        /// a drag.
        /// </summary>
        private enum State
        {
            Idle,
            Holding,
            Dragging,
            Ignoring,
        }

        private State _state;
        private QuickDraggable _currentDraggable;
        private List<QuickDraggable> _draggables;

        /// <summary>
        /// Static because GetDraggableUnderPointer is static; each RaycastAll call refills it.
        /// </summary>
        private static List<RaycastResult> _raycastResults;

        public static QuickDragger Instance { get; private set; }

        private RectTransform _parentOfDraggable;
        /// <summary>
        /// anchoredPosition under the original parent, put back when the drag ends.
        /// </summary>
        private Vector3 _draggableStartParentPosition;
        /// <summary>
        /// anchoredPosition inside previewContainer after reparenting, used as the base for the
        /// pointer offset.
        /// </summary>
        private Vector3 _draggableStartPosition;
        private Vector3 _mouseStartPosition;
        private QuickDraggable _currentAccented;

        private void Awake()
        {
            // Last Awake wins if several instances exist.
            Instance = this;
            _state = State.Idle;
            _draggables = new List<QuickDraggable>();
            _raycastResults = new List<RaycastResult>();
            UnblockInput();
        }

        private void Update()
        {
            ProcessState();
        }

        public void RegisterDraggable(QuickDraggable draggable)
        {
            _draggables.Add(draggable);
        }

        public void UnregisterDraggable(QuickDraggable draggable)
        {
            _draggables.Remove(draggable);
        }

        private void ProcessState()
        {
            switch (_state)
            {
                case State.Idle: ProcessIdleState(); break;
                case State.Holding: ProcessHoldingState(); break;
                case State.Dragging: ProcessDraggingState(); break;
                case State.Ignoring: ProcessIgnoringState(); break;
                // Unreachable while _state only takes enum values.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private void ProcessIdleState()
        {
            // Every press in Idle leads to Holding or Ignoring. A press on nothing, or on a
            // draggable whose CanDragNow is false, goes to Ignoring.
            if (Input.GetMouseButtonDown(0))
            {
                var draggableUnderPointer = GetDraggableUnderPointer();
                if (draggableUnderPointer != null && draggableUnderPointer.CanDragNow())
                {
                    SwitchState(State.Holding, draggableUnderPointer);
                    _mouseStartPosition = Input.mousePosition;
                }
                else
                {
                    SwitchState(State.Ignoring);
                }
            }
        }

        private void ProcessHoldingState()
        {
            if (Input.GetMouseButtonUp(0))
            {
                SwitchState(State.Idle);
                return;
            }

            // With a threshold of 10, a move of (6,8) has magnitude 10 and keeps holding, while
            // (6,9) is about 10.8 and starts the drag.
            var magnitude = (Input.mousePosition - _mouseStartPosition).magnitude;
            if (magnitude > dragThreshold)
            {
                _mouseStartPosition = Input.mousePosition;
                // _currentDraggable is passed back in because SwitchState overwrites that field.
                SwitchState(State.Dragging, _currentDraggable);
                BlockInput();
                // Must run before the position at the next lines is read, because reparenting with
                // world position kept changes anchoredPosition into preview space.
                MoveDraggableToPreview(_currentDraggable);
                HilightDraggables();
                _mouseStartPosition = Input.mousePosition;
                _draggableStartPosition = _currentDraggable.draggableContainer.anchoredPosition;
            }
        }

        private void ProcessDraggingState()
        {
            // The container follows the pointer offset. For example, a start of (100,50) with the
            // pointer moved by (+20,-5) gives (120,45).
            _currentDraggable.draggableContainer.anchoredPosition =
                _draggableStartPosition + (Input.mousePosition - _mouseStartPosition);

            if (Input.GetMouseButtonUp(0))
            {
                // The drop target is found before the container is returned, skipping the dragged
                // item so that the raycast reaches what lies beneath it.
                var draggableUnderPointer = GetDraggableUnderPointer(_currentDraggable);
                if (_currentAccented != null) _currentAccented.Deaccent();
                UnhilightDraggables();
                UnblockInput();
                ReturnDraggableFromPreview(_currentDraggable);
                if (draggableUnderPointer != null && draggableUnderPointer != _currentDraggable &&
                    draggableUnderPointer.CanDropNow(_currentDraggable))
                {
                    draggableUnderPointer.Drop(_currentDraggable);
                }

                SwitchState(State.Idle);
                return;
            }

            var newAccent = GetDraggableUnderPointer(_currentDraggable);
            // Each frame the previous accent is cleared and the draggable now under the pointer is
            // accented; over empty space the accent is only cleared.
            if (newAccent != null)
            {
                if (_currentAccented != null) _currentAccented.Deaccent();
                _currentAccented = newAccent;
                _currentAccented.Accent();
            }
            else
            {
                if (_currentAccented != null) _currentAccented.Deaccent();
            }
        }

        private void ProcessIgnoringState()
        {
            if (Input.GetMouseButtonUp(0))
            {
                SwitchState(State.Idle);
            }
        }

        /// <summary>
        /// Enforces that Idle and Ignoring carry no draggable, that Holding and Dragging carry one,
        /// and that the state really changes. Entering Idle therefore also clears
        /// _currentDraggable.
        /// </summary>
        private void SwitchState(State newState, QuickDraggable newDraggable = null)
        {
            if (newState == State.Idle || newState == State.Ignoring)
            {
                if (newDraggable != null) throw new ArgumentException("State cannot have draggable set");
            }

            if (newState == State.Dragging || newState == State.Holding)
            {
                if (newDraggable == null) throw new ArgumentException("State must have draggable set");
            }

            if (newState == _state) throw new ArgumentException("State must be different");
            _state = newState;
            _currentDraggable = newDraggable;
        }

        /// <summary>
        /// Returns the first QuickDraggable in the order RaycastAll gives, topmost first, skipping
        /// ignoredDraggable. Only the hit GameObject itself is checked, not its parents, and the
        /// loop stops at the second match because only the first is used.
        /// </summary>
        private static QuickDraggable GetDraggableUnderPointer(QuickDraggable ignoredDraggable = null)
        {
            QuickDraggable found = null;
            var eventData = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };
            EventSystem.current.RaycastAll(eventData, _raycastResults);

            foreach (var raycastResult in _raycastResults)
            {
                var found2 = raycastResult.gameObject.GetComponent<QuickDraggable>();
                if (found2 != null)
                {
                    if (ignoredDraggable != null && ignoredDraggable == found2) continue;
                    if (found == null)
                    {
                        found = found2;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return found;
        }

        private void BlockInput()
        {
            inputBlocker.gameObject.SetActive(true);
        }

        private void UnblockInput()
        {
            inputBlocker.gameObject.SetActive(false);
        }

        private void MoveDraggableToPreview(QuickDraggable draggable)
        {
            // Saves the position and parent so that ReturnDraggableFromPreview can undo the move.
            _draggableStartParentPosition = draggable.draggableContainer.anchoredPosition;
            _parentOfDraggable = draggable.draggableContainer.parent.GetComponent<RectTransform>();

            draggable.draggableContainer.SetParent(previewContainer, true);
            // The Z scale stays 1 and only X and Y take dragPreviewScale.
            draggable.draggableContainer.localScale = new Vector3(dragPreviewScale, dragPreviewScale, 1f);
        }

        private void ReturnDraggableFromPreview(QuickDraggable draggable)
        {
            // The scale is reset to 1 whatever it was before the drag.
            draggable.draggableContainer.localScale = new Vector3(1f, 1f, 1f);
            draggable.draggableContainer.SetParent(_parentOfDraggable, true);
            draggable.draggableContainer.anchoredPosition = _draggableStartParentPosition;
            _parentOfDraggable = null;
        }

        /// <summary>
        /// Evaluated once when the drag starts. It highlights every registered draggable, other
        /// than the dragged one, whose CanDropNow accepts it.
        /// </summary>
        private void HilightDraggables()
        {
            foreach (var draggable in _draggables)
            {
                if (draggable != _currentDraggable && draggable.CanDropNow(_currentDraggable))
                {
                    draggable.Hilite();
                }
            }
        }

        private void UnhilightDraggables()
        {
            foreach (var draggable in _draggables)
            {
                draggable.Unhilite();
            }
        }
    }
}
