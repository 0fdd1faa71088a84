// Stand-in for Rewired (input library): a player's bindings for one device, per category and layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
    public abstract class ControllerMap
    {
        private static int _nextId;

        private readonly List<ActionElementMap> _elementMaps = new List<ActionElementMap>();

        internal ControllerMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
        {
            this.id = _nextId++;
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        public int id { get; }

        internal ControllerType controllerType { get; }

        internal int controllerId { get; }

        internal int categoryId { get; }

        internal int layoutId { get; }

        internal static ControllerMap Create(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
        {
            switch (controllerType)
            {
                case ControllerType.Keyboard: return new KeyboardMap(controllerId, categoryId, layoutId);
                case ControllerType.Mouse:    return new MouseMap(controllerId, categoryId, layoutId);
                case ControllerType.Joystick: return new JoystickMap(controllerId, categoryId, layoutId);
                default:                      throw new ArgumentOutOfRangeException(nameof(controllerType));
            }
        }

        public IEnumerable<ActionElementMap> GetElementMapsWithAction(int actionId)
        {
            return this._elementMaps.Where(m => m.actionId == actionId).ToList();
        }

        internal IEnumerable<ActionElementMap> ButtonMaps => this._elementMaps.Where(m => m.elementType == ControllerElementType.Button);

        /// <summary>
        /// Removes every binding of the action; true if any was removed.
        /// </summary>
        public bool DeleteElementMapsWithAction(int actionId)
        {
            return this._elementMaps.RemoveAll(m => m.actionId == actionId) > 0;
        }

        /// <summary>
        /// The bindings in this map that take the element the check asks for, other than the
        /// binding the check replaces.
        /// </summary>
        public IEnumerable<ElementAssignmentConflictInfo> ElementAssignmentConflicts(ElementAssignmentConflictCheck conflictCheck)
        {
            return this._elementMaps
                .Where(m => m.id != conflictCheck.elementMapId
                            && m.TakesSameElement(conflictCheck.elementType, conflictCheck.elementIdentifierId, conflictCheck.axisRange, conflictCheck.modifierKeyFlags))
                .Select(m => new ElementAssignmentConflictInfo(m))
                .ToList();
        }

        /// <summary>
        /// Removes the bindings that take the same element as the given one; true if any was removed.
        /// </summary>
        public bool RemoveElementAssignmentConflicts(ActionElementMap elementMap)
        {
            return this._elementMaps.RemoveAll(m => m != elementMap
                                                    && m.TakesSameElement(elementMap.elementType, elementMap.elementIdentifierId, elementMap.axisRange, elementMap.modifierKeyFlags)) > 0;
        }

        /// <summary>
        /// Changes the binding the assignment names, or adds a new one when it names none (-1) or
        /// one not in this map. False if the assignment is for another kind of device.
        /// </summary>
        public bool ReplaceOrCreateElementMap(ElementAssignment elementAssignment)
        {
            if (elementAssignment.type != this.controllerType)
            {
                return false;
            }

            ActionElementMap existing = this._elementMaps.FirstOrDefault(m => m.id == elementAssignment.elementMapId);
            if (existing != null)
            {
                existing.Set(elementAssignment.actionId, elementAssignment.elementType, elementAssignment.elementIdentifierId, elementAssignment.axisRange,
                             elementAssignment.axisContribution, elementAssignment.keyboardKey, elementAssignment.modifierKeyFlags, elementAssignment.invert);
            }
            else
            {
                this._elementMaps.Add(new ActionElementMap(this.controllerType, elementAssignment.actionId, elementAssignment.elementType,
                                                           elementAssignment.elementIdentifierId, elementAssignment.axisRange, elementAssignment.axisContribution,
                                                           elementAssignment.keyboardKey, elementAssignment.modifierKeyFlags, elementAssignment.invert));
            }

            return true;
        }

        /// <summary>
        /// The bindings of this map as XML, to be read back with
        /// <see cref="Player.ControllerHelper.MapHelper.AddMapFromXml"/>.
        /// </summary>
        public string ToXmlString()
        {
            // This XML layout belongs to this stub, so only ReadElementMaps here reads it back.
            // Rewired writes its maps in its own, different XML format.
            XElement root = new XElement("ControllerMap",
                new XAttribute("controllerType", this.controllerType),
                new XAttribute("categoryId", this.categoryId),
                new XAttribute("layoutId", this.layoutId),
                this._elementMaps.Select(m => new XElement("ActionElementMap",
                    new XAttribute("actionId", m.actionId),
                    new XAttribute("elementType", m.elementType),
                    new XAttribute("elementIdentifierId", m.elementIdentifierId),
                    new XAttribute("axisRange", m.axisRange),
                    new XAttribute("axisContribution", m.axisContribution),
                    new XAttribute("keyboardKeyCode", m.keyboardKeyCode),
                    new XAttribute("modifierKeyFlags", (int)m.modifierKeyFlags),
                    new XAttribute("invert", m.invert))));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        internal static int ReadLayout(XElement root, string name)
        {
            return int.Parse((string)root.Attribute(name), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Replaces the bindings of this map with those in the XML.
        /// </summary>
        internal void ReadElementMaps(XElement root)
        {
            this._elementMaps.Clear();
            foreach (XElement e in root.Elements("ActionElementMap"))
            {
                this._elementMaps.Add(new ActionElementMap(this.controllerType,
                    int.Parse((string)e.Attribute("actionId"), CultureInfo.InvariantCulture),
                    (ControllerElementType)Enum.Parse(typeof(ControllerElementType), (string)e.Attribute("elementType")),
                    int.Parse((string)e.Attribute("elementIdentifierId"), CultureInfo.InvariantCulture),
                    (AxisRange)Enum.Parse(typeof(AxisRange), (string)e.Attribute("axisRange")),
                    (Pole)Enum.Parse(typeof(Pole), (string)e.Attribute("axisContribution")),
                    (KeyCode)Enum.Parse(typeof(KeyCode), (string)e.Attribute("keyboardKeyCode")),
                    (ModifierKeyFlags)int.Parse((string)e.Attribute("modifierKeyFlags"), CultureInfo.InvariantCulture),
                    bool.Parse((string)e.Attribute("invert"))));
            }
        }

        internal void ClearElementMaps()
        {
            this._elementMaps.Clear();
        }
    }

    public sealed class KeyboardMap : ControllerMap
    {
        internal KeyboardMap(int controllerId, int categoryId, int layoutId) : base(ControllerType.Keyboard, controllerId, categoryId, layoutId)
        {
        }
    }

    public sealed class MouseMap : ControllerMap
    {
        internal MouseMap(int controllerId, int categoryId, int layoutId) : base(ControllerType.Mouse, controllerId, categoryId, layoutId)
        {
        }
    }

    public sealed class JoystickMap : ControllerMap
    {
        internal JoystickMap(int controllerId, int categoryId, int layoutId) : base(ControllerType.Joystick, controllerId, categoryId, layoutId)
        {
        }
    }
}
