/*
 * A collection of all tip assets, from which a tip for a given purpose is drawn at random.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TipDefinitions")]
    public class TipDefinitions : ScriptableObject
    {
        [CheckIfAllAssetsInFolderAreLinked]
        [AssetList]
        [ValidateNotNull]
        public List<TipDefinition> definitions;

        /// <summary>
        /// Filters by purpose into a new list on every call, then hands that list to GetRandom to
        /// choose one.
        /// </summary>
        [NotNull]
        public TipDefinition GetRandomDefinition(TipDefinition.Purpose purpose)
            => definitions.Where(d => d.purpose == purpose).ToList().GetRandom();
    }
}
