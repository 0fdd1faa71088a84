/*
 * Saves and loads a list as an int count followed by each element by index, with -1 standing for a
 * null list. Each element goes through the element layout record. Both methods yield null between
 * steps, and the last item Load yields is the new list or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuickSaver
{
    /// <summary>
    /// A layout record for any list-like structure that has an indexer.
    /// </summary>
    internal class ListLayoutRecord : LayoutRecord
    {
        /// <summary>
        /// Layout record for the element type, used for every element on both save and load.
        /// </summary>
        private readonly LayoutRecord _elementRecord;

        public ListLayoutRecord(Type type, LayoutRecord elementRecord)
            : base(type)
        {
            _elementRecord = elementRecord;
        }

        public override IEnumerator Save(
            object value, SaveReferences saveReferences, SaveEvents saveEvents,
            SaveWriter saveWriter, SaveInfo saveInfo)
        {
            IList valueList = (IList)value;

            if (valueList == null)
            {
                saveWriter.WriteIntValue(-1);
                yield return null;
                yield break;
            }

            // A list of two strings writes 2 and then both strings through the element record; an
            // empty list writes only 0.
            saveWriter.WriteIntValue(valueList.Count);
            yield return null;

            for (int i = 0; i < valueList.Count; i++)
            {
                var elementSaveEnumerator = _elementRecord.Save(
                    valueList[i], saveReferences, saveEvents, saveWriter, saveInfo);
                while (elementSaveEnumerator.MoveNext()) yield return null;
            }
        }

        public override IEnumerable<object> Load(
            LoadReferences loadReferences, SaveReader saveReader,
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            int listSize = saveReader.ReadIntValue();

            if (listSize == -1)
            {
                yield return null;
            }
            else
            {
                // The count is the only constructor argument, which for List is the initial
                // capacity, so the list starts empty and Add fills it in saved order.
                IList newList = (IList)Activator.CreateInstance(type, listSize);

                for (int i = 0; i < listSize; i++)
                {
                    IEnumerable<object> elementLoadEnumerable = _elementRecord.Load(loadReferences,
                        saveReader, externalReferences, callbacks);
                    object value = null;
                    foreach (object element in elementLoadEnumerable)
                    {
                        value = element;
                        yield return null;
                    }

                    newList.Add(value);
                    value = null;
                }

                yield return newList;
            }
        }
    }
}
