/*
 * Lays out techs on a grid for a tech tree, pairing each tech with x and y cell coordinates. The
 * grid defaults to 20 rows by 4 columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TechTreeDefinition")]
    public class TechTreeDefinition : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            [ValidateNotNull]
            public TechDefinition definition;
            public int x;
            public int y;
        }

        public TechDefinitions definitions;
        public int rows = 20;
        public int columns = 4;
        
        /// <summary>
        /// Each tech may appear at most once, so the lookup in GetEntry is unambiguous.
        /// </summary>
        [ValidateAllValuesUnique(nameof(Entry.definition))]
        public List<Entry> entries;

        /// <summary>
        /// First throws when the tech has no entry in this layout.
        /// </summary>
        [Pure]
        [NotNull]
        public Entry GetEntry([NotNull] TechDefinition definition)
            => entries.First(e=> e.definition == definition);
    }
}
