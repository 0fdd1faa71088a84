using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a class. This is for both fields and elements in collections such as arrays and lists.
    /// Each instance of this record contains the layout records for the fields/properties within the class.
    /// Each instance of a class has a unique id, so if a class is saved more than once, the underlying instance
    /// is saved just once and all the other references will reference the first saved instance.
    /// </summary>
    internal class ClassMemberType : MemberType
    {
        /// <summary>
        /// Class references keep their identity. The first occurrence writes the id and then the
        /// contents, and later occurrences write only the id.
        /// </summary>
        readonly TypeRecords _typeRecords;

        public ClassMemberType(TypeRecords typeRecords)
        {
            _typeRecords = typeRecords;
        }

        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            // -1 means null. Any other id was either loaded already, which makes this a shared
            // reference, or is followed by the instance's contents.
            int id = saveReader.ReadIntValue();
            if (id == -1) { yield return null; yield break; }

            object loadedInstance = loadReferences.GetReference(id);
            if (loadedInstance != null)
            {
                yield return loadedInstance;
                yield break;
            }

            loadedInstance = _typeRecords.Create(saveReader);
            // The instance is registered before its members load, so a cycle back to it resolves
            // to this same object.
            loadReferences.AddReference(id, loadedInstance);

            IEnumerator loadEnumerator = _typeRecords.Load(
                loadedInstance, loadReferences, saveReader, externalReferences, callbacks);
            while (loadEnumerator.MoveNext()) yield return null;

            yield return loadedInstance;
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences, SaveEvents saveEvents, SaveInfo saveInfo)
        {
            if (value == null)
            {
                saveWriter.WriteIntValue(-1);
                yield return null;
                yield break;
            }

            // Is this a reference to something that's already been saved? If so, just say which.
            int index = saveReferences.GetIndex(value);
            if (index != -1)
            {
                saveWriter.WriteIntValue(index);
                yield return null;
                yield break;
            }

            int id = saveReferences.AddReference(value);
            // The new id is written before the contents, matching the read order in ReadValue.
            saveWriter.WriteIntValue(id);
            yield return null;

            IEnumerator saveEnumerator = _typeRecords.Save(value, saveReferences, saveEvents, saveWriter, saveInfo);
            while (saveEnumerator.MoveNext()) yield return null;
        }
    }
}
