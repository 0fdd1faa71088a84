/*
 * Registry of tile definitions with a dictionary cache for constant-time lookup by designation.
 * Initialize must run before GetDefinition, because the cache is built only there and is not
 * serialized.
 */
using System.Collections.Generic;
using System.Linq;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TileDefinitions")]
    public class TileDefinitions : ScriptableObject
    {
        [CheckIfAllAssetsInFolderAreLinked]
        [AssetList]
        [ValidateNotNull]
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(TileDefinition.designation))]
        [ValidateAllValuesUnique(nameof(TileDefinition.designation))]
        public List<TileDefinition> definitions;

        private Dictionary<TileDefinition.Designation, TileDefinition> _definitionCache;

        public void Initialize()
        {
            // Rebuilds the cache from scratch on each call, sized to the list. Add throws
            // ArgumentException if two definitions share a designation.
            _definitionCache = new Dictionary<TileDefinition.Designation, TileDefinition>(definitions.Count);
            foreach (var tileDefinition in definitions)
                _definitionCache.Add(tileDefinition.designation, tileDefinition);
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for a designation with no definition, and
        /// NullReferenceException if Initialize has not run.
        /// </summary>
        public TileDefinition GetDefinition(TileDefinition.Designation designation)
            => _definitionCache[designation];
    }
}
