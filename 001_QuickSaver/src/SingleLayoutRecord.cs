using System;
using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A layout record for a single value that is not an array, list or dictionary. It hands the saving and
    /// loading of the value to its member type.
    /// </summary>
    internal class SingleLayoutRecord : LayoutRecord
    {
        private readonly MemberType _memberType;

        public SingleLayoutRecord(Type type, MemberType memberType) : base(type)
        {
            _memberType = memberType;
        }

        /// <summary>
        /// Arrays, lists and dictionaries use the other records. This one only forwards to the
        /// member type and yields after each of its steps.
        /// </summary>
        public override IEnumerator Save(
            object value, SaveReferences saveReferences, SaveEvents saveEvents,
            SaveWriter saveWriter, SaveInfo saveInfo)
        {
            IEnumerator enumerator = _memberType.WriteValue(
                saveWriter, value, saveReferences, saveEvents, saveInfo);
            while (enumerator.MoveNext()) yield return null;
        }

        public override IEnumerable<object> Load(
            LoadReferences loadReferences, SaveReader saveReader,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            IEnumerable<object> enumerable = _memberType.ReadValue(
                saveReader, loadReferences, externalReferences, callbacks);
            object value = null;
            // Intermediate results are placeholders. Only the last item yielded is the loaded
            // value, and the result is null if nothing was yielded.
            foreach (object result in enumerable)
            {
                value = result;
                yield return null;
            }
            yield return value;
        }
    }
}
