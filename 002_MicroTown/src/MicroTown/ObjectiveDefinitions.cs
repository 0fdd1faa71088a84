/*
 * Registry of all objective assets, looked up by designation. Editor attributes check that every
 * asset in the folder is linked, that each designation other than None is used, and that no
 * designation repeats.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/ObjectiveDefinitions")]
    public class ObjectiveDefinitions : ScriptableObject
    {
        [CheckIfAllAssetsInFolderAreLinked]
        [AssetsOnly]
        [ValidateNotNull]
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(ObjectiveDefinition.designation))]
        [ValidateAllValuesUnique(nameof(ObjectiveDefinition.designation))]
        public List<ObjectiveDefinition> definitions;

        /// <summary>
        /// Scans the list in order and returns the first definition whose designation matches, and
        /// FirstOrDefault yields null when none does.
        /// </summary>
        [NotNull]
        public ObjectiveDefinition GetDefinition(ObjectiveDefinition.Designation designation)
            => definitions.FirstOrDefault(d => d.designation == designation);
    }
}
