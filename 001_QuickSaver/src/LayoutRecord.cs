/*
 * Base for the records that write and read one value of a given type. Save yields null between
 * steps, and Load yields null while it works and then the loaded value last, so callers step
 * through it and keep the final item. Create picks the record for a type and builds the records
 * for any element, key or value types by calling itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace QuickSaver
{
    /// <summary>
    /// The base class for LayoutRecords. These are used to record the layout of members in a saved object.
    /// </summary>
    internal abstract class LayoutRecord
    {
        protected readonly Type type;

        public abstract IEnumerator Save(
            object value, SaveReferences saveReferences, SaveEvents saveEvents,
            SaveWriter saveWriter, SaveInfo saveInfo);

        public abstract IEnumerable<object> Load(
            LoadReferences loadReferences, SaveReader saveReader,
            ExternalReferences externalReferences, DelayedCallbacks callbacks);

        protected LayoutRecord(Type type) { this.type = type; }

        public static LayoutRecord Create(
            Type type, TypeRecords typeRecords, SaveExternal saveExternal, MemberInfo memberInfoForException)
        {
            // The external marker is checked first, so even an array or list type that carries one
            // becomes a single ExternalLayoutRecord, with its member type built in external mode.
            if (saveExternal != null)
            {
                ExternalTypeRecord externalTypeRecord = new ExternalTypeRecord(type);
                MemberType memberType = MemberType.Create(externalTypeRecord.memberType,
                    typeRecords, true, memberInfoForException);
                return new ExternalLayoutRecord(type, memberType, externalTypeRecord, memberInfoForException);
            }

            if (type.IsArray)
            {
                // Nested records get no external marker, so elements, keys and values are never
                // saved as external.
                LayoutRecord elementRecord = Create(type.GetElementType(), typeRecords, null, memberInfoForException);
                return new ArrayLayoutRecord(type, elementRecord);
            }
            if (type.IsGenericType &&
                type.GetGenericTypeDefinition() == typeof(List<>))
            {
                LayoutRecord elementRecord = Create(type.GetGenericArguments()[0], typeRecords, null, memberInfoForException);
                return new ListLayoutRecord(type, elementRecord);
            }
            if (type.IsGenericType &&
                type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // For Dictionary<string, List<int>> this gives a dictionary record whose keys use
                // a single string record and whose values use a list record of single int records.
                LayoutRecord keyRecord = Create(type.GetGenericArguments()[0], typeRecords, null, memberInfoForException);
                LayoutRecord valueRecord = Create(type.GetGenericArguments()[1], typeRecords, null, memberInfoForException);
                return new DictionaryLayoutRecord(type, keyRecord, valueRecord);
            }

            MemberType memberType2 = MemberType.Create(type, typeRecords, false, memberInfoForException);
            return new SingleLayoutRecord(type, memberType2);
        }
    }
}
