// Stand-in for Rewired (input library): one binding of an action to an element of a device.
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        private static int _nextId;

        /// <summary>
        /// A keyboard binding of a key to an action.
        /// </summary>
        public ActionElementMap(int actionId, ControllerElementType elementType, Pole axisContribution, KeyCode keyCode,
                                ModifierKey modifierKey1, ModifierKey modifierKey2, ModifierKey modifierKey3)
            : this(ControllerType.Keyboard, actionId, elementType, (int)keyCode, AxisRange.Positive, axisContribution, keyCode, ModifierKeyFlags.None, false)
        {
        }

        internal ActionElementMap(ControllerType controllerType, int actionId, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange,
                                  Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags, bool invert)
        {
            this.id = _nextId++;
            this.controllerType = controllerType;
            this.Set(actionId, elementType, elementIdentifierId, axisRange, axisContribution, keyCode, modifierKeyFlags, invert);
        }

        internal int id { get; }

        internal int actionId { get; private set; }

        internal ControllerElementType elementType { get; private set; }

        internal int elementIdentifierId { get; private set; }

        internal AxisRange axisRange { get; private set; }

        internal Pole axisContribution { get; private set; }

        public KeyCode keyboardKeyCode { get; private set; }

        internal ModifierKeyFlags modifierKeyFlags { get; private set; }

        internal bool invert { get; private set; }

        public int elementIndex => this.elementIdentifierId;

        /// <summary>
        /// This stub builds the name from the element type and id, for example "Mouse Button 1",
        /// whereas Rewired takes each element's name from the device's definition.
        /// </summary>
        public string elementIdentifierName
        {
            get
            {
                switch (this.controllerType)
                {
                    case ControllerType.Keyboard:
                        return this.keyboardKeyCode.ToString();
                    case ControllerType.Mouse:
                        return (this.elementType == ControllerElementType.Axis ? "Mouse Axis " : "Mouse Button ") + this.elementIdentifierId;
                    default:
                        return (this.elementType == ControllerElementType.Axis ? "Axis " : "Button ") + this.elementIdentifierId;
                }
            }
        }

        internal ControllerType controllerType { get; }

        internal void Set(int actionId, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, Pole axisContribution,
                          KeyCode keyCode, ModifierKeyFlags modifierKeyFlags, bool invert)
        {
            this.actionId = actionId;
            this.elementType = elementType;
            this.elementIdentifierId = elementIdentifierId;
            this.axisRange = axisRange;
            this.axisContribution = axisContribution;
            this.keyboardKeyCode = keyCode;
            this.modifierKeyFlags = modifierKeyFlags;
            this.invert = invert;
        }

        /// <summary>
        /// True if this binding takes the same element (and, for axes, the same half of it).
        /// </summary>
        internal bool TakesSameElement(ControllerElementType otherType, int otherElementIdentifierId, AxisRange otherAxisRange, ModifierKeyFlags otherFlags)
        {
            if (this.elementType != otherType || this.elementIdentifierId != otherElementIdentifierId || this.modifierKeyFlags != otherFlags)
            {
                return false;
            }

            return this.elementType != ControllerElementType.Axis || this.axisRange == otherAxisRange;
        }
    }
}
