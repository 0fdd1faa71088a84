using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A type record of a double. This is for both fields and elements in collections such as arrays and lists.
    /// </summary>
    internal class DoubleMemberType : MemberType
    {
        /// <summary>
        /// Reads one double. The value is returned as the only item yielded.
        /// </summary>
        public override IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            yield return saveReader.ReadDoubleValue();
        }

        public override IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo)
        {
            // The unboxing cast requires a boxed double exactly. A boxed float or int throws
            // InvalidCastException.
            saveWriter.WriteDoubleValue((double)value);
            yield return null;
        }
    }
}
