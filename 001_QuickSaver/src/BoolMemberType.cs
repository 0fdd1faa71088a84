using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a bool. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class BoolMemberType : MemberType
    {
        /// <summary>
        /// Reads one bool. The single yield returns the value as the final result with no
        /// intermediate steps.
        /// </summary>
        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            yield return saveReader.ReadBoolValue();
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // The unboxing cast requires a boxed bool exactly. A null or any other type throws
            // InvalidCastException.
            saveWriter.WriteBoolValue((bool)value);
            yield return null;
        }
    }
}
