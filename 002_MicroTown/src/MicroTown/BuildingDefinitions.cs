/*
 * Holds the list of building definition assets and finds one by its designation; Initialize
 * forwards to each definition's own Initialize.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/BuildingDefinitions")]
    public class BuildingDefinitions : ScriptableObject
    {
        [AssetList, ValidateNotNull, CheckIfAllAssetsInFolderAreLinked, ValidateAllEnumValuesExceptDefaultUsed(nameof(BuildingDefinition.designation)), ValidateAllValuesUnique(nameof(BuildingDefinition.designation))]
        public List<BuildingDefinition> definitions;

        public void Initialize()
        {
            foreach (var definition in definitions)
            {
                definition.Initialize();
            }
        }

        [NotNull, Pure]
        public BuildingDefinition GetDefinition(BuildingDefinition.Designation designation)
        {
            foreach (var definition in definitions)
            {
                if (definition.designation == designation)
                    return definition;
            }

            throw new ArgumentOutOfRangeException();
        }
    }
}
