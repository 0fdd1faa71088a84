/*
 * ScriptableObject asset that lists every unit definition and finds one by its designation.
 */
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/UnitDefinitions")]
    public class UnitDefinitions : ScriptableObject
    {
        [AssetList, ValidateNotNull]
        [CheckIfAllAssetsInFolderAreLinked]
        [ValidateAllEnumValuesExceptDefaultUsed("designation"), ValidateAllValuesUnique("designation")]
        public List<UnitDefinition> definitions = null;

        public UnitDefinition GetDefinition(UnitDefinition.Designation designation)
        {
            // First throws InvalidOperationException when no definition has the designation, and
            // the lookup is linear.
            return definitions.First(d => d.designation == designation);
        }
    }
}
