/*
 * A reusable unlock condition checked against a World's tech manager. It names up to three techs:
 * tech is required for the tech-based modes, and the two alternates count only when assigned. Met
 * returns true for None and false for Unfulfillable. For the two tech modes it combines the
 * assigned techs with any-of or all-of logic.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MicroTown
{
    [Serializable]
    public class Requirements
    {
        public enum Requirement
        {
            None = 0,
            AnyTechUnlocked = 1,
            AllTechsUnlocked = 2,
            Unfulfillable = 999,
        }
        
        public Requirement requirement;
        
        /// <summary>
        /// Assets saved under the old name techRequirement still load into this field.
        /// </summary>
        [FormerlySerializedAs("techRequirement")]
        [NotNull]
        [ValidateNotNull]
        [EnableIfAny(nameof(requirement), Requirement.AnyTechUnlocked, Requirement.AllTechsUnlocked)]
        public TechDefinition tech;
        
        /// <summary>
        /// Editable only once tech is set, and alternateTech2 in turn is editable only once this
        /// field is set.
        /// </summary>
        [FormerlySerializedAs("altTechRequirement")]
        [EnableIf(nameof(tech))]
        public TechDefinition alternateTech;
        
        [EnableIf(nameof(alternateTech))]
        public TechDefinition alternateTech2;

        public bool Met(World world)
        {
            switch (requirement)
            {
                case Requirement.None:
                    return true;
                       
                case Requirement.AnyTechUnlocked:
                    // Met unless tech and every assigned alternate are all locked. For example, if
                    // tech is locked, alternateTech is unlocked and alternateTech2 is null, the
                    // result is true.
                    if (!world.TechManager.IsTechUnlocked(tech)
                       && (alternateTech == null || !world.TechManager.IsTechUnlocked(alternateTech))
                       && (alternateTech2 == null || !world.TechManager.IsTechUnlocked(alternateTech2)))
                        return false;
                    return true;

                case Requirement.AllTechsUnlocked:
                    // Fails if tech or any assigned alternate is still locked. Unassigned
                    // alternates are skipped, so with only tech set this mode gives the same
                    // result as AnyTechUnlocked.
                    if (!world.TechManager.IsTechUnlocked(tech)
                        || (alternateTech != null && !world.TechManager.IsTechUnlocked(alternateTech))
                        || (alternateTech2 != null && !world.TechManager.IsTechUnlocked(alternateTech2)))
                        return false;
                    return true;

                // Never met, whatever the world state is.
                case Requirement.Unfulfillable:
                    return false;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
