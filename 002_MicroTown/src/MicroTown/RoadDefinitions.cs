/*
 * Registry of road definitions that also builds each road's runtime material lists.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/RoadDefinitions")]
    public class RoadDefinitions : ScriptableObject
    {
        [CheckIfAllAssetsInFolderAreLinked]
        [AssetList]
        [ValidateNotNull]
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(RoadDefinition.designation))]
        [ValidateAllValuesUnique(nameof(RoadDefinition.designation))]
        public List<RoadDefinition> definitions;

        /// <summary>
        /// DefinitionManager.Instance.constructionCosts must be available when this runs, because
        /// each road reads it. Roads without a cost are skipped inside RoadDefinition.Initialize.
        /// </summary>
        public void Initialize()
        {
            foreach (var roadDefinition in definitions)
                roadDefinition.Initialize();
        }

        /// <summary>
        /// First throws InvalidOperationException when no definition has the designation.
        /// </summary>
        [NotNull]
        public RoadDefinition GetDefinition(RoadDefinition.Designation designation)
            => definitions.First(d => d.designation == designation);
    }
}
