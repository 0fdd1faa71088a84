/*
 * Saves a reference by writing a value that stands for it, and on load maps that value back to a
 * reference through the external references. A bool flag comes first: true followed by the value,
 * or false alone for a null reference. The value goes through the member type, which
 * LayoutRecord.Create builds in external mode, so it is limited to enums, primitives and strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace QuickSaver
{
    internal class ExternalLayoutRecord : LayoutRecord
    {
        private readonly MemberType _memberType;
        private readonly ExternalTypeRecord _externalTypeRecord;
        /// <summary>
        /// Kept only to name the member in the exception thrown when a loaded value has no matching
        /// reference.
        /// </summary>
        private readonly MemberInfo _memberInfoForException;

        public ExternalLayoutRecord(
            Type type, MemberType memberType, ExternalTypeRecord externalTypeRecord, MemberInfo memberInfoForException)
            : base(type)
        {
            _memberType = memberType;
            _externalTypeRecord = externalTypeRecord;
            _memberInfoForException = memberInfoForException;
        }

        public override IEnumerator Save(
            object reference, SaveReferences saveReferences, SaveEvents saveEvents,
            SaveWriter saveWriter, SaveInfo saveInfo)
        {
            if (reference != null)
            {
                // The external type record turns the reference into the value that is actually
                // written.
                object actualValue = _externalTypeRecord.GetValueFromReference(reference);
                yield return null;
                saveWriter.WriteBoolValue(true);
                IEnumerator enumerator = _memberType.WriteValue(
                    saveWriter, actualValue, saveReferences, saveEvents, saveInfo);
                while (enumerator.MoveNext()) yield return null;
            }
            else
            {
                saveWriter.WriteBoolValue(false);
                yield return null;
            }
        }

        public override IEnumerable<object> Load(
            LoadReferences loadReferences, SaveReader saveReader,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            if (saveReader.ReadBoolValue())
            {
                var loadValueEnumerable = _memberType.ReadValue(saveReader, loadReferences, externalReferences, callbacks);
                object value = null;
                foreach (object o in loadValueEnumerable)
                {
                    value = o;
                    yield return null;
                }
                // The value is looked up among this load's external references; a null result
                // means nothing matches, and the load stops with an exception naming the type, the
                // member and the value.
                object reference = _externalTypeRecord.GetReferenceUsingValue(value, externalReferences);
                if (reference == null) throw new ExternalReferenceNotFoundForValueException(type, _memberInfoForException,
                    value, _externalTypeRecord.type, _externalTypeRecord.member);
                yield return reference;
            }
            else
            {
                yield return null;
            }
        }
    }
}
