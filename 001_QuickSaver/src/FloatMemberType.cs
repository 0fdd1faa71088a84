using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a float. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class FloatMemberType : MemberType
    {
        /// <summary>
        /// Reads one float. The value is returned as the only item yielded.
        /// </summary>
        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            yield return saveReader.ReadFloatValue();
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // The unboxing cast requires a boxed float exactly. A boxed double throws
            // InvalidCastException.
            saveWriter.WriteFloatValue((float)value);
            yield return null;
        }
    }
}
