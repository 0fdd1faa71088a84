using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a long. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class LongMemberType : MemberType
    {
        /// <summary>
        /// Reads one long. The value is returned as the only item yielded.
        /// </summary>
        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            yield return saveReader.ReadLongValue();
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // The unboxing cast requires a boxed long exactly. A boxed int throws
            // InvalidCastException.
            saveWriter.WriteLongValue((long)value);
            yield return null;
        }
    }
}
