/*
 * Writes a sorting value into the world Y of each listed transform. Initialize caches this
 * object's offset by designation and must run before SetSortingOrder, or the offset stays zero.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
    public class WorldObjectSorting : MonoBehaviour
    {
        [ValidateNotDefault]
        public SpriteSortingValues.Designation designation;

        public List<SortingEntry> sortingEntries;

        private float _offset;

        public void Initialize()
        {
            _offset = DefinitionManager.Instance.spriteSortingValues.GetOffset(designation);
        }

        public void SetSortingOrder(float value)
        {
            foreach(var entry in sortingEntries)
            {
                var entryTransform = entry.target.transform;
                var entryPosition = entryTransform.position;

               // Y = (value + offset + extraOffset) / 10, with X and Z untouched; for example,
               // value 8, offset 2 and extra 0 give 1.
               entryTransform.position = new Vector3(entryPosition.x, (value + _offset + entry.extraOffset) / 10f, entryPosition.z);
            }
        }

        [Serializable]
        public class SortingEntry
        {
            [ValidateNotNull]
            public Transform target;

            public int extraOffset;
        }
    }
}
