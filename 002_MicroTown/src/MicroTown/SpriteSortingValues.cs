/*
 * Holds an integer sorting offset for each layer designation, from tiles up to buildings.
 * Validation requires each non-None designation to have exactly one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/SpriteSortingValues")]
    public class SpriteSortingValues : EntityDefinition
    {
        public enum Designation
        {
            None = 0,
            Tiles = 10,
            Props = 20,
            Items = 30,
            Roads = 40,
            Mobs = 50,
            Units = 60,
            Buildings = 70,
        }

        [Serializable]
        public class Entry
        {
            [ValidateNotDefault]
            public Designation designation;
            public int offset;
        }
        
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(Entry.designation))]
        [ValidateAllValuesUnique(nameof(Entry.designation))]
        public List<Entry> entries;
        
        /// <summary>
        /// Finds the entry by designation and returns its int offset converted to float, and First
        /// throws if the designation has no entry.
        /// </summary>
        public float GetOffset(Designation designation)
            => entries.First(e => e.designation == designation).offset;
    }
}
