/*
 * Registry of prop definitions keyed by designation. Editor checks ensure that every asset in the
 * folder is listed and that each non-None designation appears exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/PropDefinitions")]
    public class PropDefinitions : ScriptableObject
    {
        [CheckIfAllAssetsInFolderAreLinked]
        [AssetList]
        [ValidateNotNull]
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(PropDefinition.designation))]
        [ValidateAllValuesUnique(nameof(PropDefinition.designation))]
        public List<PropDefinition> definitions;
        /// <summary>
        /// Walks the list in order and returns the first match, and FirstOrDefault gives null if
        /// nothing matches.
        /// </summary>
        [NotNull]
        public PropDefinition GetDefinition(PropDefinition.Designation designation)
            => definitions.FirstOrDefault(d => d.designation == designation);
    }
}
