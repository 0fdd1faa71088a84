/*
 * Describes a road type: its designation, display texts, prefab, sprites for each piece shape,
 * speed modifier, unlock requirements and the designations it can be upgraded to. Initialize turns
 * the constructionCost category into two runtime lists of (item, amount) pairs, using the shared
 * ConstructionCosts table from DefinitionManager. Those lists are not serialized, so they exist
 * only after Initialize has run.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/RoadDefinition")]
    public class RoadDefinition : EntityDefinition
    {
        public enum Designation
        {
            None = 0,
            DirtRoad = 1,
            WoodRoad_OBSOLETE = 2,
            StoneRoad = 3,
            BrickRoad = 4,
        }

        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation;

        [ValidateNotNegative]
        public int revision;
        
        [ValidateNotEmpty]
        public string displayName;
        
        [ValidateNotEmpty]
        public string displayNamePlural;

        [TextArea]
        [ValidateNotEmpty]
        [ValidateCodexText]
        public string displayDescription;

        [ValidateNotNull]
        public RoadWorldObject prefab;

        /// <summary>
        /// Validation requires a value strictly between 1 and 100, and the default is 1.2.
        /// </summary>
        [ValidateGreaterThan(1)]
        [ValidateLessThan(100)]
        public float speedModifier = 1.2f;

        public Requirements requirements;
        public ConstructionCosts.ConstructionCost constructionCost;
        
        [ValidateNotNull]
        public Sprite horizontalSprite;

        [ValidateNotNull]
        public Sprite diagonalSprite;

        [ValidateNotNull]
        public Sprite centerSprite;

        [ValidateNotNull]
        public Sprite bendSprite;

        [ValidateNotNull]
        public Sprite curveSprite;

        [ValidateNotNull]
        public Sprite constructionSprite;

        /// <summary>
        /// Designations of the roads that this one may be upgraded to.
        /// </summary>
        public List<Designation> upgradeTargets;

        [NonSerialized]
        public List<(ItemDefinition, int)> constructionMaterials;
        
        [NonSerialized]
        public List<(ItemDefinition, int)> deconstructionMaterials;

        public void Initialize()
        {
            // With no cost category, both material lists stay null rather than empty.
            if (constructionCost == ConstructionCosts.ConstructionCost.None)
                return;
            
            var constructionCosts = DefinitionManager.Instance.constructionCosts;
            // The cost entry holds amount arrays that line up by index with
            // constructionCosts.materials.
            var costEntry = constructionCosts.GetEntry(constructionCost);

            constructionMaterials = new List<(ItemDefinition, int)>();
            for (var index = 0; index < constructionCosts.materials.Count; index++)
            {
                // Only materials with a positive amount are kept. For example, materials [A, B, C]
                // with amounts [2, 0, 1] give [(A, 2), (C, 1)].
                if (costEntry.constructAmounts[index] > 0)
                    constructionMaterials.Add((constructionCosts.materials[index], costEntry.constructAmounts[index]));
            }
            
            // Applies the same filtering to the entry's deconstructAmounts.
            deconstructionMaterials = new List<(ItemDefinition, int)>();
            for (var index = 0; index < constructionCosts.materials.Count; index++)
            {
                if (costEntry.deconstructAmounts[index] > 0)
                    deconstructionMaterials.Add((constructionCosts.materials[index], costEntry.deconstructAmounts[index]));
            }
        }
    }
}
