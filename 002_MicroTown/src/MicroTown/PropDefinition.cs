/*
 * Describes a world prop such as a tree, shrub or crypt: its designation, display texts, prefab,
 * sprite variants and behaviour flags. Optional grow and decay settings split a prop's life into a
 * positive number of stages, each lasting stageTime. removalProp links to another prop definition.
 * shadowSetup chooses how shadows are made, and shape templates are required only in the
 * FromShapeTemplate mode.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using QuickSaver;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/PropDefinition")]
    public class PropDefinition : EntityDefinition
    {
        public enum Designation
        {
            None = 0,
            Tree = 1,
            Shrubbery = 2,
            Stump = 3,
            Flowers = 4,
            Evergreen = 5,
            Crypt = 6,
        }
        
        /// <summary>
        /// Groups props that count as alike, and Tree is the only group other than None.
        /// </summary>
        public enum SimilarityGroup
        {
            None = 0,
            Tree = 10
        }
        
        [Serializable]
        public class VariantSprites
        {
            [ValidateNotNull]
            public List<Sprite> sprites;
        }
        
        [Serializable]
        public class GrowSettings
        {
            /// <summary>
            /// While this is false, stages and stageTime are greyed out in the inspector, and when
            /// it is true both must be positive.
            /// </summary>
            public bool grows;

            [OdinExtraAttributes.ValidatePositive]
            [EnableIf(nameof(grows))]
            public int stages;

            [OdinExtraAttributes.ValidatePositive]
            [EnableIf(nameof(grows))]
            public float stageTime;
        }
        
        [Serializable]
        public class DecaySettings
        {
            /// <summary>
            /// Works like GrowSettings.grows: the two fields below are editable, and must be
            /// positive, only when decays is true.
            /// </summary>
            public bool decays;

            [OdinExtraAttributes.ValidatePositive]
            [EnableIf(nameof(decays))]
            public int stages;

            [OdinExtraAttributes.ValidatePositive]
            [EnableIf(nameof(decays))]
            public float stageTime;
        }

        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation;

        [ValidateNotEmpty]
        public string displayName;

        [ValidateNotEmpty]
        public string displayNamePlural;

        [TextArea]
        [ValidateNotEmpty]
        [ValidateCodexText]
        public string displayDescription;

        [ValidateNotNull]
        public PropWorldObject prefab;

        /// <summary>
        /// Number of visual variants, which must be positive. variantSprites is a separate list in
        /// which each element holds its own sprite list.
        /// </summary>
        [ValidatePositive]
        public int variants;

        public List<VariantSprites> variantSprites;
        public bool blocksConstruction;
        public bool tree;
        public SimilarityGroup similarityGroup;
        public GrowSettings growSettings;
        public DecaySettings decaySettings;
        /// <summary>
        /// A reference to another prop definition of the same type, and it may be left unassigned.
        /// </summary>
        public PropDefinition removalProp;
        public EffectSetup effectSetup;
        public WorldObjectShadows.ShadowSetup shadowSetup;

        /// <summary>
        /// Editable only when shadowSetup is FromShapeTemplate, and validation requires at least
        /// one template.
        /// </summary>
        [EnableIf(nameof(shadowSetup), WorldObjectShadows.ShadowSetup.FromShapeTemplate)]
        [ValidateNotEmpty]
        public List<WorldObjectShadows.ShadowShapeTemplate> shadowShapeTemplates;
    }
}
