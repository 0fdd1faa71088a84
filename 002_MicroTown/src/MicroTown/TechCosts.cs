/*
 * Translates a KnowledgeCost level into an integer amount, using a list of entries whose cost
 * levels are unique and whose amounts are positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TechCosts")]
    public class TechCosts : ScriptableObject
    {
        [Serializable]
        public class CostEntry
        {
            [ValidateNotDefault]
            public KnowledgeCost cost;
            
            [ValidatePositive]
            public int amount;
        }
        
        [ValidateAllValuesUnique(nameof(CostEntry.cost))]
        public List<CostEntry> costEntries;

        /// <summary>
        /// A linear search, and First throws when the cost level has no entry.
        /// </summary>
        [Pure]
        public int GetCost(KnowledgeCost cost)
            => costEntries.First(e => e.cost == cost).amount;
    }
}
