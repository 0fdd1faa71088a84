using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a byte. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class ByteMemberType : MemberType
    {
        /// <summary>
        /// Reads a single byte. The value is returned as the only item yielded.
        /// </summary>
        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            yield return saveReader.ReadByteValue();
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // The unboxing cast requires a boxed byte exactly. An int holding a small number still
            // throws InvalidCastException.
            saveWriter.WriteByteValue((byte)value);
            yield return null;
        }
    }
}
