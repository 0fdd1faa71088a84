/*
 * Holds two staffing limits for the town's workforce: a minimum number of carriers and a maximum
 * number of builders.
 */
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/ProfessionProportionSetup")]
    public class ProfessionProportionSetup : EntityDefinition
    {
        public int minCarriers;
        public int maxBuilders;
    }
}
