// Stand-in for Rewired (input library): an assignment of an action to a device element, and the conflict check built from it.
using UnityEngine;

namespace Rewired
{
    public struct ElementAssignment
    {
        public ControllerType type;
        public ControllerElementType elementType;
        public int elementIdentifierId;
        public AxisRange axisRange;
        public KeyCode keyboardKey;
        public ModifierKeyFlags modifierKeyFlags;
        public int actionId;
        public Pole axisContribution;
        public bool invert;

        /// <summary>
        /// The element map to replace; -1 creates a new one.
        /// </summary>
        public int elementMapId;

        public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey,
                                 ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert, int elementMapId)
        {
            this.type = type;
            this.elementType = elementType;
            // A keyboard key is identified by its key code.
            this.elementIdentifierId = type == ControllerType.Keyboard && keyboardKey != KeyCode.None ? (int)keyboardKey : elementIdentifierId;
            this.axisRange = axisRange;
            this.keyboardKey = keyboardKey;
            this.modifierKeyFlags = modifierKeyFlags;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.invert = invert;
            this.elementMapId = elementMapId;
        }

        /// <summary>
        /// A new binding of a keyboard key to an action.
        /// </summary>
        public static ElementAssignment KeyboardKeyAssignment(KeyCode keyCode, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution)
        {
            return new ElementAssignment(ControllerType.Keyboard, ControllerElementType.Button, (int)keyCode, AxisRange.Positive, keyCode,
                                         modifierKeyFlags, actionId, axisContribution, false, -1);
        }

        public ElementAssignmentConflictCheck ToElementAssignmentConflictCheck()
        {
            return new ElementAssignmentConflictCheck
            {
                controllerType = this.type,
                elementType = this.elementType,
                elementIdentifierId = this.elementIdentifierId,
                axisRange = this.axisRange,
                modifierKeyFlags = this.modifierKeyFlags,
                elementMapId = this.elementMapId
            };
        }
    }

    public struct ElementAssignmentConflictCheck
    {
        public int playerId;
        public ControllerType controllerType;
        public int controllerId;
        public int controllerMapId;
        internal ControllerElementType elementType;
        internal int elementIdentifierId;
        internal AxisRange axisRange;
        internal ModifierKeyFlags modifierKeyFlags;
        internal int elementMapId;
    }

    /// <summary>
    /// An element map already in a controller map that takes the element a check asks for.
    /// </summary>
    public struct ElementAssignmentConflictInfo
    {
        internal ElementAssignmentConflictInfo(ActionElementMap elementMap)
        {
            this.actionId = elementMap.actionId;
        }

        public int actionId { get; }

        /// <summary>
        /// The conflicting action, or null when the input manager's data does not define it.
        /// </summary>
        public InputAction action => ReInput.mapping.GetAction(this.actionId);
    }
}
