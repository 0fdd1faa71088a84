using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of an int. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class IntMemberType : MemberType
    {
        /// <summary>
        /// Reads one int. The value is returned as the only item yielded.
        /// </summary>
        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            yield return saveReader.ReadIntValue();
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // The unboxing cast requires a boxed int exactly. A null value or an enum boxed as its
            // own type throws.
            saveWriter.WriteIntValue((int)value);
            yield return null;
        }
    }
}
