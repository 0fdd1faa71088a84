/*
 * Screen for rebinding controls. Initialize clones the template row once for every action outside
 * the SystemGlobal and SystemMenu categories. Selecting a row with Submit or a click starts
 * polling: panel input piping is turned off and the row shows its wait state. From the second
 * frame onward, ManagedUpdate polls the devices, builds an assignment for the selected action,
 * resolves conflicts in that device's map and then writes the binding. Polling stops once a write
 * succeeds, or when the key bound to UICancel is pressed. Clear removes the selected action's
 * bindings on all three devices.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using QuickPanel;
using Rewired;
using UnityEngine;
using Controller = Rewired.Controller;

namespace MicroTown
{
	public class ControlActionsDisplay : MonoBehaviour, IInputActionReceiver
	{
		public ControlActionDisplay templateDisplay;
		public RectTransform        keyboardHeader;
		public RectTransform        mouseHeader;
		public RectTransform        joystickHeader;

		private List<ControlActionDisplay> _displays;
		private ControlActionDisplay _selectedDisplay;
		/// <summary>
		/// True from StartPolling until the first Deactivate, while a new binding is awaited;
		/// ProcessInput throws during this period.
		/// </summary>
		private bool                 _activated;

		[CanBeNull] private KeyboardMap _keyboardMap;
		[CanBeNull] private JoystickMap _joystickMap;
		[CanBeNull] private MouseMap    _mouseMap;

		/// <summary>
		/// Polling runs only once Time.frameCount is past this value.
		/// </summary>
		private int _pollingStartFrame;


		public void Initialize()
		{
			const int ignoredCategoryId     = RewiredConsts.ActionCategories.SystemGlobal;
			const int fixedInputsCategoryId = RewiredConsts.ActionCategories.SystemMenu;
			var controllerHelper = ControlsManager.Instance.RewiredPlayer.controllers;
			Player.ControllerHelper.MapHelper maps = controllerHelper.maps;
			// Only the map read with ids 0, 0 is edited, and only on the first joystick. A device
			// that is not present gets a null map, which hides its header here and its column in
			// every row.
			_keyboardMap = ControlsManager.Instance.HaveKeyboard ? maps.GetMap<KeyboardMap>(controllerHelper.Keyboard.id, 0, 0) : null;
			_mouseMap = ControlsManager.Instance.HaveMouse ? maps.GetMap<MouseMap>(controllerHelper.Mouse.id, 0, 0) : null;
			_joystickMap = ControlsManager.Instance.HaveJoystick ? maps.GetMap<JoystickMap>(controllerHelper.Joysticks[0].id, 0, 0) : null;
			
			keyboardHeader.gameObject.SetActive(_keyboardMap != null);
			mouseHeader.gameObject.SetActive(_mouseMap != null);
			joystickHeader.gameObject.SetActive(_joystickMap != null);
			
			var receiver       = ReInput.mapping.Actions;
			_displays = new List<ControlActionDisplay>();
			foreach (InputAction action in receiver)
			{
				// Actions that can't be edited are skipped, so every row that is created receives
				// true.
				var modifyable = action.categoryId != ignoredCategoryId && action.categoryId != fixedInputsCategoryId;
				if(!modifyable) continue;
				var display = Instantiate(this.templateDisplay, this.templateDisplay.transform.parent, false);
				display.Initialize(this, action, modifyable, _keyboardMap, _joystickMap, _mouseMap);
				_displays.Add(display);
			}
			// The template is hidden after cloning, so that it never shows as a row of its own.
			this.templateDisplay.gameObject.SetActive(false);
		}

		public void ManagedUpdate(float deltaTime)
		{
			const int ignoredCategoryId = RewiredConsts.ActionCategories.SystemGlobal;
			const int escapeActionId    = RewiredConsts.Actions.UICancel;
			if(!_activated) return;
			// StartPolling at frame N stores N+1, so frames N and N+1 return here and polling
			// starts at N+2; the press that began the rebind is not picked up as the new binding.
			if(Time.frameCount <= _pollingStartFrame) return;
			var inputValue = this.PollForInput();
			if (inputValue != null)
			{
				// An AltGr press is dropped and polling goes on.
				if(inputValue.Value.keyboardKey == KeyCode.AltGr) return;
				var inputActionID = this._selectedDisplay.InputAction.id;
				var assignment = this.GetAssignment(inputValue.Value, inputActionID);
				var controllerMap = this.GetMap(inputValue.Value.controllerType);
				// Input from a device without a map is ignored and polling continues.
				if (controllerMap == null) return;
				var inputActionCheck = this.GetConflictChecker(inputValue.Value, controllerMap, assignment, inputActionID);
				var conflicts = controllerMap.ElementAssignmentConflicts(inputActionCheck);
				bool assignmentDenied = false;
				List<ElementAssignmentConflictInfo> selfSwitch = new List<ElementAssignmentConflictInfo>();
				foreach (var conflict in conflicts)
				{
					// A conflict with the selected action itself needs no handling, because all of
					// its bindings in this map are deleted before the write.
					if (conflict.actionId != inputActionID)
					{
						// Pressing the key bound to UICancel cancels the rebind and keeps the old
						// bindings.
						if (conflict.action.id == escapeActionId)
						{
							// The old bindings are kept, every row is refreshed and panel input is
							// handed back.
							this.Deactivate();
							foreach (ControlActionDisplay display in this._displays)
							{
								display.Display();
							}
							PanelManager.Instance.EnableInputPiping();
							assignmentDenied = true;
							break;
						}
						else if (conflict.action.categoryId == ignoredCategoryId)
						{
							// A key already used by a SystemGlobal action is refused without
							// ending polling, so the user has to press another key.
							assignmentDenied = true;
							break;
						}
						else if (conflict.action.categoryId == this._selectedDisplay.InputAction.categoryId)
						{
							// A conflicting action of the same category gives up its bindings to
							// the selected one; a conflict with an action in any other category is
							// left alone, and both keep the key.
							selfSwitch.Add(conflict);
						}
					}
				}
				if (!assignmentDenied)
				{
					// Each action in selfSwitch loses every binding it has in this map, not just
					// the conflicting element.
					controllerMap.DeleteElementMapsWithAction(inputActionID);
					foreach (ElementAssignmentConflictInfo info in selfSwitch)
					{
						controllerMap.DeleteElementMapsWithAction(info.actionId);
					}
					// If the write fails, polling stays on and the next press is tried.
					var success = controllerMap.ReplaceOrCreateElementMap(assignment);
					if (success)
					{
						this.StopPolling();
					}
				}
			}

			foreach (var display in this._displays)
			{
				display.ManagedUpdate(deltaTime);
			}
		}
		public void Display()
		{
			foreach (var display in this._displays)
			{
				display.Display();
			}
		}

		public bool ProcessInput(Panel.InputAction input)
		{
			if (!this._activated)
			{
				// With nothing selected the input is still reported as handled; every path that
				// returns reports true.
				if (this._selectedDisplay == null) return true;
				if (input == Panel.InputAction.Clear)
				{
					var id = this._selectedDisplay.InputAction.id;
					// Clearing works on all three devices, while a rebind changes only the device
					// that was pressed.
					this.GetMap(ControllerType.Keyboard)?.DeleteElementMapsWithAction(id);
					this.GetMap(ControllerType.Mouse)   ?.DeleteElementMapsWithAction(id);
					this.GetMap(ControllerType.Joystick)?.DeleteElementMapsWithAction(id);
					this.Deactivate();
					this._selectedDisplay.Display();
				}
				else if(input == Panel.InputAction.Sumbit)
				{
					// Submit starts polling only for rows that can be edited; ActionActuated makes
					// no such check.
					if (this._selectedDisplay.CanEdit)
					{
						this.StartPolling();	
					}
				}
			}
			else
			{
				throw new Exception();
			}
			return true;
		}

		public void ActionActuated(ControlActionDisplay clickedDisplay)
		{
			if (!this._activated)
			{
				this._selectedDisplay = clickedDisplay;
				this.StartPolling();
			}
		}

		private void StartPolling()
		{
			// Piping is turned off so that panels don't act on the presses meant to become the
			// binding.
			PanelManager.Instance.DisableInputPiping();
			this.Activate();
			this._pollingStartFrame = Time.frameCount + 1;
		}

		private void StopPolling()
		{
			this.Deactivate();
			foreach (var display in this._displays)
			{
				display.Display();
			}
			PanelManager.Instance.EnableInputPiping();
		}
		
		[Pure]
		private ElementAssignment GetAssignment(ControllerPollingInfo inputValue, int actionID)
		{
			// A positive pole maps to the positive axis range and every other pole to the negative
			// one. No modifier keys are recorded, and the map id is fixed at -1.
			return new ElementAssignment(type: inputValue.controllerType,
				                         elementType: inputValue.elementType,
				                         elementIdentifierId: inputValue.elementIdentifierId,
				                         axisRange: inputValue.axisPole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative,
				                         keyboardKey: inputValue.keyboardKey,
				                         modifierKeyFlags: ModifierKeyFlags.None,
				                         actionId: actionID,
				                         axisContribution: Pole.Positive,
				                         invert: false,
				                         elementMapId: -1);
		}

		[Pure]
		private ElementAssignmentConflictCheck GetConflictChecker(ControllerPollingInfo inputValue, ControllerMap controllerMap, ElementAssignment assignment,
		                                                          int                   inputActionID)
		{
			var actionCheck = assignment.ToElementAssignmentConflictCheck();
			// The player id is fixed at 0; the controller id comes from the polled device, and the
			// map id from the map about to be changed.
			actionCheck.playerId          = 0;
			actionCheck.controllerType    = inputValue.controllerType;
			actionCheck.controllerId      = inputValue.controllerId;
			actionCheck.controllerMapId = controllerMap.id;
			return actionCheck;
		}

		[Pure]
		[CanBeNull]
		private ControllerMap GetMap(ControllerType inputControllerType)
		{
			// Any controller type besides keyboard, mouse and joystick throws.
			return inputControllerType switch
			{
				ControllerType.Keyboard => this._keyboardMap,
				ControllerType.Mouse    => this._mouseMap,
				ControllerType.Joystick => this._joystickMap,
				_                       => throw new ArgumentOutOfRangeException()
			};
		}

		private void Activate()
		{
			this._activated = true;
			this._selectedDisplay.Activate();
		}

		private void Deactivate()
		{
			this._activated = false;
			this._selectedDisplay.Deactivate();
		}

		[Pure] private ControllerPollingInfo? PollForInput()
		{
			// Keyboard is checked first, then joystick and mouse, so the first device that reports
			// a press within a frame wins.
			var keyboardPoll = ReInput.controllers.polling.PollAllControllersOfTypeForFirstElementDown(ControllerType.Keyboard);
			if (keyboardPoll.success)
			{
				return keyboardPoll;
			}
			var joystickPoll = ReInput.controllers.polling.PollAllControllersOfTypeForFirstElementDown(ControllerType.Joystick);
			if (joystickPoll.success)
			{
				return joystickPoll;
			}
			var mousePoll = ReInput.controllers.polling.PollAllControllersOfTypeForFirstElementDown(ControllerType.Mouse);
			if (mousePoll.success)
			{
				// Mouse axis elements with index 0 or 1 are dropped and can never be bound; all
				// other mouse elements still pass.
				var isIgnoredMouseInput = mousePoll.elementType == ControllerElementType.Axis && (mousePoll.elementIndex == 0 || mousePoll.elementIndex == 1);
				if (!isIgnoredMouseInput)
				{
					return mousePoll;
				}
			}
			return null;
		}
	}
}
