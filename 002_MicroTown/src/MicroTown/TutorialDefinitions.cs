/*
 * ScriptableObject asset that gathers every tutorial step definition and finds one by its
 * designation.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TutorialDefinitions")]
    public class TutorialDefinitions : ScriptableObject
    {
        [AssetsOnly, ValidateNotNull]
        [CheckIfAllAssetsInFolderAreLinked]
        [ValidateAllEnumValuesExceptDefaultUsed("designation"), ValidateAllValuesUnique("designation")]
        public List<TutorialDefinition> definitions = null;

        [NotNull]
        public TutorialDefinition GetDefinition(TutorialDefinition.Designation designation)
        {
            // This is a linear search that returns the first matching definition. FirstOrDefault
            // gives null when no definition matches.
            return definitions.FirstOrDefault(d => d.designation == designation);
        }
    }
}
