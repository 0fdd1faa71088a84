/*
 * Describes one technology: its designation, display name, description, sprite, prerequisite techs
 * and the knowledge cost to unlock it. For techs flagged unlockedFromStart, the cost field is
 * greyed out in the inspector.
 */
using System.Collections.Generic;
using OdinExtraAttributes;
using QuickSaver;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TechDefinition")]
    public class TechDefinition : ScriptableObject
    {
        /// <summary>
        /// The values are explicit: 9 and 18 are not assigned, and _Secret is set far apart at
        /// 99999.
        /// </summary>
        public enum Designation
        {
            None = 0,
            Forestry = 1,
            Farming = 2,
            Mining = 3,
            Brewing = 4,
            Bricklaying = 5,
            Weaponry = 6,
            Herding = 7,
            Stoneworking = 8,
            Gardening = 10,
            Smelting = 11,
            Baking = 12,
            Logging = 13,
            Curing = 14,
            Bookbinding = 15,
            Clothing = 16,
            Drafting = 17,
            Medicine = 19,
            Beekeeping = 20,
            Trading = 21,
            Defense = 22,
            Currency = 23,
            Monument = 24,
            Glassblowing = 25,
            Roads = 26,
            _Secret = 99999,
        }
        
        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation;
        
        public bool unlockedFromStart;

        /// <summary>
        /// The techs this one depends on, and the list may be empty but not null.
        /// </summary>
        [ValidateNotNull]
        public List<TechDefinition> prerequisiteTechs;

        /// <summary>
        /// Disabled in the inspector when unlockedFromStart is set, and otherwise it must be a
        /// level other than None.
        /// </summary>
        [DisableIf(nameof(unlockedFromStart))]
        [ValidateNotDefault]
        public KnowledgeCost knowledgeCost;

        [ValidateNotEmpty]
        public string displayName;
        
        [TextArea]
        [ValidateNotEmpty]
        [ValidateCodexText]
        public string displayDescription;

        [ValidateNotNull]
        public Sprite sprite;
    }
}
