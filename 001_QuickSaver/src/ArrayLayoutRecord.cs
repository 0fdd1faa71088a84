/*
 * Saves and loads an array as an int length followed by each element in index order, with -1
 * standing for a null array. Each element goes through the element layout record, so an element
 * may itself be an array, a list or a single value. Both methods yield null between steps, and the
 * last item Load yields is its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
    /// <summary>
    /// A layout record for arrays.
    /// </summary>
    internal class ArrayLayoutRecord : LayoutRecord
    {
        /// <summary>
        /// Layout record for the element type, used for every element on both save and load.
        /// </summary>
        private readonly LayoutRecord _elementRecord;

        public ArrayLayoutRecord(Type type, LayoutRecord elementRecord)
            : base(type)
        {
            _elementRecord = elementRecord;
        }

        public override IEnumerator Save(
            object value, SaveReferences saveReferences, SaveEvents saveEvents,
            SaveWriter saveWriter, SaveInfo saveInfo)
        {
            Array valueArray = (Array)value;

            if (valueArray == null)
            {
                // A length of -1 marks a null array, and Load checks for it before it creates
                // anything.
                saveWriter.WriteIntValue(-1);
                yield return null;
                yield break;
            }

            saveWriter.WriteIntValue(valueArray.Length);
            yield return null;

            for (int i = 0; i < valueArray.Length; i++)
            {
                var elementSaveEnumerator = _elementRecord.Save(
                    valueArray.GetValue(i), saveReferences, saveEvents, saveWriter, saveInfo);
                while (elementSaveEnumerator.MoveNext()) yield return null;
            }
        }

        public override IEnumerable<object> Load(
            LoadReferences loadReferences, SaveReader saveReader, 
            ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            int arrayLength = saveReader.ReadIntValue();
            // The null yielded here is also the last item, so the caller reads the result as null.
            if (arrayLength == -1) yield return null;
            else
            {
                Type elementType = type.GetElementType();
                // An int[] saved with length 3 makes a new int[3] here, which the loop fills slot
                // by slot.
                Array newArray = Array.CreateInstance(elementType, arrayLength);

                for (int i = 0; i < arrayLength; i++)
                {
                    IEnumerable<object> elementLoadEnumerable = _elementRecord.Load(
                        loadReferences, saveReader, externalReferences, callbacks);
                    object value = null;
                    foreach (object element in elementLoadEnumerable)
                    {
                        value = element;
                        yield return null;
                    }

                    newArray.SetValue(value, i);
                    value = null;
                }

                yield return newArray;
            }
        }
    }
}
