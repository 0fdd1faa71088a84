/*
 * A collection of tile transitions, searched by the designations of the two tiles that border each
 * other.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TileTransitionDefinitions")]
    public class TileTransitionDefinitions : ScriptableObject
    {
        [CheckIfAllAssetsInFolderAreLinked]
        [AssetList]
        [ValidateNotNull]
        public List<TileTransitionDefinition> definitions;

        /// <summary>
        /// Returns the first definition that lists over in its over set and under in its under set,
        /// or null when none matches. Argument order matters, because swapping the arguments checks
        /// the opposite pairing.
        /// </summary>
        [CanBeNull]
        public TileTransitionDefinition GetTransition(TileDefinition.Designation over, TileDefinition.Designation under)
            => definitions.FirstOrDefault(d => d.over.Any(o => o.designation == over) && d.under.Any(u => u.designation == under));
    }
}
