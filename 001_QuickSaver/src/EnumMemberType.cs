/*
 * Saves an enum value as its int underlying value and turns that int back into the enum type on
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of an enum. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class EnumMemberType : MemberType
    {
        private readonly Type _enumType;

        public EnumMemberType(Type enumType)
        {
            // Only enums backed by int are accepted, which makes the unboxing cast to int in
            // WriteValue valid; any other underlying type throws when the record is built.
            Type enumUnderlyingType = Enum.GetUnderlyingType(enumType);
            if (enumUnderlyingType != typeof(int))
                throw new SaverUnsupportedEnumUnderlyingTypeException(enumType, enumUnderlyingType);
            _enumType = enumType;
        }

        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            // Enum.ToObject returns the value boxed as the enum type rather than as a plain int.
            yield return Enum.ToObject(_enumType, saveReader.ReadIntValue());
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            saveWriter.WriteIntValue((int)value);
            yield return null;
        }
    }
}
