/*
 * Defines a game objective: its designation, title, description text and one requirement that
 * decides when the objective is met. ObjectiveRequirement.Met is evaluated against a World. It is
 * true at once for None, and for HaveBulding it is true once a building of the given definition
 * exists in the Ready state.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickSaver;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/ObjectiveDefinition")]
    public class ObjectiveDefinition : EntityDefinition
    {
        public enum Designation
        {
            None = 0,
            Sandbox = 10,
            Monument = 20,
        }
        
        [Serializable]
        public class ObjectiveRequirement
        {
            public enum Requirement
            {
                None,
                HaveBulding,
            }

            /// <summary>
            /// With None the requirement is met immediately, and the building field below is not
            /// used.
            /// </summary>
            public Requirement requirement;

            /// <summary>
            /// Editable only when requirement is HaveBulding.
            /// </summary>
            [NotNull]
            [ValidateNotNull]
            [EnableIf(nameof(requirement), Requirement.HaveBulding)]
            public BuildingDefinition building;
            
            public bool Met(World world)
            {
                switch (requirement)
                {
                    case Requirement.None:
                        return true;
                    case Requirement.HaveBulding:
                        // Asks the world's building collection whether any building of this
                        // definition is in the Ready state, so buildings in other states do not
                        // count.
                        return world.Buildings.Any(building, BaseBuilding.State.Ready);
                    default:
                        // An enum value that has no case here throws, rather than counting as met
                        // or unmet.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Tagged for QuickSaver as an external save value. The enum members have explicit numbers,
        /// so renumbering one changes its integer value.
        /// </summary>
        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation;
        
        [ValidateNotEmpty]
        [ValidateCodexText]
        public string title;
        
        [ValidateNotEmpty]
        [ValidateCodexText]
        [TextArea]
        public string description;

        public ObjectiveRequirement requirement;
    }
}
