/*
 * Declares field-level inspector attributes built on EnableToggleAttribute, plus one marker
 * attribute with no members. Each of the six comparison attributes stores a sibling field name and
 * a number given to its constructor. Its Passes override reads that sibling from the parent object
 * by reflection and compares it with the number. Two of them compare a collection's Count and the
 * other four compare an int value. All six set Disabler to true, and a sibling name that cannot be
 * found makes Passes return true.
 */
using System;
using System.Collections;
using System.Reflection;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace OdinExtraAttributes {
    /// <summary>
    /// Marker only: it carries no data and no logic of its own, so any effect depends on code that
    /// looks for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CheckIfAllAssetsInFolderAreLinked : Attribute { }

    /// <summary>
    /// Disables the field when the named collection holds more than Size elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisableIfCollectionSizeBiggerThan : EnableToggleAttribute {
        public override bool Disabler => true;

        /// <summary>
        /// Name of the sibling field to inspect, matched exactly against the field names on the
        /// parent's runtime type.
        /// </summary>
        public string FieldName { get; }
        public int Size { get; }

        public DisableIfCollectionSizeBiggerThan(string fieldName, int size) {
            FieldName = fieldName;
            Size = size;
        }

        /// <summary>
        /// Looks up an instance field, public or non-public, on the parent's runtime type. A
        /// private field declared only on a base class is not found by this lookup and counts as
        /// missing.
        /// </summary>
        public override bool Passes(object parent) {
            FieldInfo reference = parent.GetType().GetField(FieldName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An unknown field name yields true rather than an exception.
            if (reference == null)
                return true;

            // The field's value must be an ICollection or the cast throws. Example: Size 3 and a
            // list of 4 items gives 4 > 3, so true; exactly 3 items gives false.
            return ((ICollection)reference.GetValue(parent)).Count > Size;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DisableIfCollectionSizeSmallerThan : EnableToggleAttribute {
        public override bool Disabler => true;

        public string FieldName { get; }
        public int Size { get; }

        public DisableIfCollectionSizeSmallerThan(string fieldName, int size) {
            FieldName = fieldName;
            Size = size;
        }

        public override bool Passes(object parent) {
            FieldInfo reference = parent.GetType().GetField(FieldName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (reference == null)
                return true;

            // Strictly less than: with Size 3, a 2-item collection gives true and a 3-item one
            // gives false.
            return ((ICollection)reference.GetValue(parent)).Count < Size;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DisableIfGreaterThan : EnableToggleAttribute {
        public override bool Disabler => true;

        public string FieldName { get; }
        public int Value { get; }

        public DisableIfGreaterThan(string fieldName, int value) {
            FieldName = fieldName;
            Value = value;
        }

        public override bool Passes(object parent) {
            FieldInfo reference = parent.GetType().GetField(FieldName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (reference == null)
                return true;

            // The sibling must hold an int; unboxing any other type, even a long or a float,
            // throws InvalidCastException.
            return (int)reference.GetValue(parent) > Value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DisableIfLessThan : EnableToggleAttribute {
        public override bool Disabler => true;

        public string FieldName { get; }
        public int Value { get; }

        public DisableIfLessThan(string fieldName, int value) {
            FieldName = fieldName;
            Value = value;
        }

        public override bool Passes(object parent) {
            FieldInfo reference = parent.GetType().GetField(FieldName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (reference == null)
                return true;

            // Strictly less than Value: with Value 5, a field holding 4 gives true and a field
            // holding 5 gives false.
            return (int)reference.GetValue(parent) < Value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DisableIfNotGreaterThan : EnableToggleAttribute {
        public override bool Disabler => true;

        public string FieldName { get; }
        public int Value { get; }

        public DisableIfNotGreaterThan(string fieldName, int value) {
            FieldName = fieldName;
            Value = value;
        }

        public override bool Passes(object parent) {
            FieldInfo reference = parent.GetType().GetField(FieldName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (reference == null)
                return true;

            // Inclusive comparison: with Value 5, a field holding 5 gives true. The equal case is
            // the only difference from DisableIfLessThan.
            return (int)reference.GetValue(parent) <= Value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DisableIfNotLessThan : EnableToggleAttribute {
        public override bool Disabler => true;

        public string FieldName { get; }
        public int Value { get; }

        public DisableIfNotLessThan(string fieldName, int value) {
            FieldName = fieldName;
            Value = value;
        }

        public override bool Passes(object parent) {
            FieldInfo reference = parent.GetType().GetField(FieldName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (reference == null)
                return true;

            // Inclusive counterpart of DisableIfGreaterThan: with Value 5, a field holding 5 gives
            // true here but false there.
            return (int)reference.GetValue(parent) >= Value;
        }
    }
}
