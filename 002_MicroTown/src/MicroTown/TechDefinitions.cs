/*
 * Registry of all tech definitions keyed by designation. It is validated so that each non-None
 * designation appears once and every asset in the folder is linked.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TechDefinitions")]
    public class TechDefinitions : ScriptableObject
    {
        [CheckIfAllAssetsInFolderAreLinked]
        [AssetList]
        [ValidateNotNull]
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(TechDefinition.designation))]
        [ValidateAllValuesUnique(nameof(TechDefinition.designation))]
        public List<TechDefinition> definitions;

        [Pure]
        [NotNull]
        public TechDefinition GetDefinition(TechDefinition.Designation designation)
        {
            // Scans in list order and returns the first definition with the requested designation.
            foreach (var techDefinition in definitions)
            {
                if (techDefinition.designation != designation)
                    continue;
                
                return techDefinition;
            }

            // Reached only when no definition matches, and the exception names the designation
            // parameter.
            throw new ArgumentOutOfRangeException(nameof(designation));
        }
    }
}
