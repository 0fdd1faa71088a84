/*
 * One row of the controls screen, showing an input action's name and its current binding on
 * keyboard, mouse and joystick. The owning ControlActionsDisplay supplies the controller maps and
 * calls Display to refresh the texts, and calls Activate and Deactivate around the time it waits
 * for a new key. A device whose map is null gets its text hidden.
 */
using System.Linq;
using QuickPanel;
using QuickUI;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
	public class ControlActionDisplay : MonoBehaviour
	{
		public RectTransform selectedElements;
		public Text          nameText;
		public RectTransform keyboardContainer;
		public Text          keyboardText;
		public RectTransform mouseContainer;
		public Text          mouseText;
		public RectTransform joystickContainer;
		public Text          joystickText;
		public RectTransform inputWaitContainer;

		public InputAction InputAction { get; private set; }
		/// <summary>
		/// SystemGlobal is the same ignored category that ControlActionsDisplay skips and refuses to
		/// take bindings from.
		/// </summary>
		public bool CanEdit => this.InputAction.categoryId != RewiredConsts.ActionCategories.SystemGlobal;

		private ControlActionsDisplay _owner;
		private KeyboardMap           _keyboardMap;
		private JoystickMap           _joystickMap;
		private MouseMap              _mouseMap;


		/// <summary>
		/// Keeps the maps so that Display can read this action's current bindings from them later.
		/// The modifyable flag turns the QuickTextChanger on all three binding texts on or off.
		/// </summary>
		public void Initialize(ControlActionsDisplay owner, InputAction action, bool modifyable, KeyboardMap keyboardMap, JoystickMap joystickMap, MouseMap mouseMap)
		{
			this._owner = owner;
			
			this._mouseMap = mouseMap;
			this._joystickMap = joystickMap;
			this._keyboardMap = keyboardMap;

			this.InputAction = action;
			this.nameText.text = action.descriptiveName;

			if (modifyable)
			{
				keyboardText.GetComponent<QuickTextChanger>().Enable();
				mouseText.GetComponent<QuickTextChanger>().Enable();
				joystickText.GetComponent<QuickTextChanger>().Enable();
			}
			else
			{
				keyboardText.GetComponent<QuickTextChanger>().Disable();
				mouseText.GetComponent<QuickTextChanger>().Disable();
				joystickText.GetComponent<QuickTextChanger>().Disable();
			}
		}

		public void ManagedUpdate(float deltaTime)
		{

		}

		public void Display()
		{
			if (_keyboardMap != null)
			{
				// Only the first element bound to this action is shown, so a second binding on the
				// same device stays out of view; with no binding the text reads "<unbound>".
				var actionElementMap = _keyboardMap.GetElementMapsWithAction(this.InputAction.id).FirstOrDefault();
				keyboardText.Show();
				this.keyboardText.text = actionElementMap != null ? actionElementMap.elementIdentifierName : "<unbound>";
			}
			else
			{
				keyboardText.Hide();
			}
			if (_mouseMap != null)
			{
				var actionElementMap = _mouseMap.GetElementMapsWithAction(this.InputAction.id).FirstOrDefault();
				mouseText.Show();
				this.mouseText.text = actionElementMap != null ? actionElementMap.elementIdentifierName : "<unbound>";
			}
			else
			{
				mouseText.Hide();
			}
			if (_joystickMap != null)
			{
				var actionElementMap = _joystickMap.GetElementMapsWithAction(this.InputAction.id).FirstOrDefault();
				joystickText.Show();
				this.joystickText.text = actionElementMap != null ? actionElementMap.elementIdentifierName : "<unbound>";
			}
			else
			{
				joystickText.Hide();
			}
		}

		/// <summary>
		/// While the owner waits for input, the three binding columns give way to the wait
		/// indicator; Deactivate swaps them back.
		/// </summary>
		public void Activate()
		{
			keyboardContainer.Hide();
			mouseContainer.Hide();
			joystickContainer.Hide();
			inputWaitContainer.Show();
		}

		public void Deactivate()
		{
			inputWaitContainer.Hide();
			keyboardContainer.Show();
			mouseContainer.Show();
			joystickContainer.Show();
		}
	}
}
