using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a struct. This is for both fields and elements in collections such as arrays and lists.
    /// Each instance of this record contains the layout records for the fields/properties within the struct.
    /// </summary>
    internal class StructMemberType : MemberType
    {
        private readonly TypeRecords _typeRecords;

        public StructMemberType(TypeRecords typeRecords)
        {
            _typeRecords = typeRecords;
        }

        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            // Structs get no reference id. Every occurrence is written and read in full, so shared
            // identity is not kept.
            object instanceValue = _typeRecords.Create(saveReader);

            IEnumerator loadEnumerator = _typeRecords.Load(
                instanceValue, loadReferences, saveReader, externalReferences, callbacks);
            // The loader is drained here without yielding, so a struct loads in a single step of
            // the caller.
            while (loadEnumerator.MoveNext()) { }

            yield return instanceValue;
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences, 
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // The struct is saved inline with no id or null marker, unlike a class.
            var saveEnumerator = _typeRecords.Save(value, saveReferences, saveEvents, saveWriter, saveInfo);
            while (saveEnumerator.MoveNext()) yield return null;
        }
    }
}
