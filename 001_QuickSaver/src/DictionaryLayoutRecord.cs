/*
 * Saves and loads a dictionary as an int entry count followed by each key and its value in turn,
 * with -1 standing for a null dictionary. Keys and values each go through their own layout record.
 * Both methods yield null between steps so the caller can spread the work out. On load the entries
 * are added in the order they were read, and the last item yielded is the dictionary or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuickSaver
{
    /// <summary>
    /// A layout record for dictionaries.
    /// </summary>
    internal class DictionaryLayoutRecord : LayoutRecord
    {
        /// <summary>
        /// Separate records for the key type and the value type, so each can be a collection or a
        /// single value.
        /// </summary>
        private readonly LayoutRecord _keyRecord, _valueRecord;

        public DictionaryLayoutRecord(Type type, LayoutRecord keyRecord, LayoutRecord valueRecord)
            : base(type)
        {
            _keyRecord = keyRecord;
            _valueRecord = valueRecord;
        }

        public override IEnumerator Save(
            object value, SaveReferences saveReferences, SaveEvents saveEvents,
            SaveWriter saveWriter, SaveInfo saveInfo)
        {
            IDictionary dictionaryList = (IDictionary)value;

            if (dictionaryList == null)
            {
                saveWriter.WriteIntValue(-1);
                yield return null;
            }
            else
            {
                // The count comes before the entries because Load needs it to know how many key
                // and value pairs to read.
                saveWriter.WriteIntValue(dictionaryList.Count);
                yield return null;

                // Each key is written right before its value, and Load reads them back in the same
                // alternating order, so the two must stay in step.
                foreach (DictionaryEntry entry in dictionaryList)
                {
                    var keySaveEnumerator = _keyRecord.Save(entry.Key,
                        saveReferences, saveEvents, saveWriter, saveInfo);
                    while (keySaveEnumerator.MoveNext()) yield return null;
                    var valueSaveEnumerator = _valueRecord.Save(entry.Value,
                        saveReferences, saveEvents, saveWriter, saveInfo);
                    while (valueSaveEnumerator.MoveNext()) yield return null;
                }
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
                // The entry count is the single constructor argument, which for Dictionary is its
                // initial capacity.
                IDictionary newDictionary = (IDictionary)Activator.CreateInstance(type, listSize);

                for (int i = 0; i < listSize; i++)
                {
                    var keyLoadEnumerable = _keyRecord.Load(loadReferences, saveReader, externalReferences, callbacks);
                    object keyValue = null;
                    foreach (object element in keyLoadEnumerable)
                    {
                        keyValue = element;
                        yield return null;
                    }

                    var valueLoadEnumerable = _valueRecord.Load(
                        loadReferences, saveReader, externalReferences, callbacks);
                    object valueValue = null;
                    foreach (object element in valueLoadEnumerable)
                    {
                        valueValue = element;
                        yield return null;
                    }

                    // For a Dictionary, Add throws if the key is already present or is null, so
                    // the load fails here on such an entry.
                    newDictionary.Add(keyValue, valueValue);
                    keyValue = null;
                    valueValue = null;
                }

                yield return newDictionary;
            }
        }
    }
}
