/*
 * ScriptableObject asset that describes one unit type. It holds the designation, display texts,
 * prefab and sprite, and the walking, combat, health, pathing and death tuning. Food, item
 * handling and carry-height fields apply to villagers, and the inspector enables them only for
 * that designation. A static helper turns an occupation into an English word.
 */
using System;
using OdinExtraAttributes;
using QuickSaver;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/UnitDefinition")]
    public class UnitDefinition : EntityDefinition
    {
        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation = Designation.None;

        [ValidateNotEmpty]
        public string displayName;

        [ValidateNotEmpty]
        public string displayNamePlural;

        [ValidateNotEmpty]
        [ValidateCodexText]
        [TextArea]
        public string displayDescription;

        [ValidateNotNull]
        public UnitWorldObject prefab = null;

        [ValidateNotNull]
        public Sprite sprite;

        /// <summary>
        /// The speed in world units per second walked at when travelling normally.
        /// </summary>
        [ValidatePositive]
        public float walkSpeed = 0;

        /// <summary>
        /// Odin's EnableIf greys these fields out in the inspector unless designation is Villager.
        /// The stored values remain either way.
        /// </summary>
        [EnableIf("designation", Designation.Villager), ValidatePositive]
        public float foodConsumption = 0;

        [EnableIf("designation", Designation.Villager), ValidatePositive]
        public float itemPickDuration = 0;

        [EnableIf("designation", Designation.Villager), ValidatePositive]
        public float itemDropDuration = 0;

        [ValidatePositive]
        public float enemyDetectDistance = 0;

        [ValidatePositive]
        public float attackTime = 0;

        [ValidatePositive]
        public float attackDistance = 0;

        [ValidatePositive]
        public float approachToAttackDistance = 0;

        [ValidatePositive, ValidateGreaterThan("approachToAttackDistance")]
        public float cancelAttackDistance = 0;

        [ValidatePositive]
        public int baseHealth = 0;

        [ValidateNotDefault]
        public PatherLogic patherLogic = PatherLogic.None;

        public AnimationSetup animationSetup;

        [EnableIf("designation", Designation.Villager)]
        public float baseItemCarryElevation;

        [ValidatePositive]
        public float deathTime = 0;

        [ValidateNotNull]
        public ItemDefinition corpseItem = null;

        public enum Designation
        {
            None,
            Villager,
            Zombie,
        }

        public enum PatherLogic
        {
            None,
            Default,
            IgnoreRoads,
        }

        /// <summary>
        /// The result is a lowercase noun, with the flag choosing the plural. For example, Soldier
        /// with true gives "soldiers".
        /// </summary>
        public static string OccupationToString(UnitOccupation occupation, bool plural)
        {
            switch (occupation)
            {
                case UnitOccupation.Worker:     return plural ? "workers" : "worker";
                case UnitOccupation.Soldier:    return plural ? "soldiers" : "soldier";
                // Any occupation other than Worker or Soldier throws ArgumentOutOfRangeException,
                // so a new occupation needs a case here.
                default:                        throw new ArgumentOutOfRangeException(nameof(occupation), occupation, null);
            }
        }
    }

}
