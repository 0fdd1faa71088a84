using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a string. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class StringMemberType : MemberType
    {
        /// <summary>
        /// Strings are saved by value with no reference id, so two fields holding the same string
        /// instance load as separate strings.
        /// </summary>
        public override IEnumerable<object> ReadValue(SaveReader saveReader, LoadReferences loadReferences, ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            yield return saveReader.ReadStringValue();
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // A null string is passed to the writer as is, with no marker of its own here.
            saveWriter.WriteStringValue((string)value);
            yield return null;
        }
    }
}
