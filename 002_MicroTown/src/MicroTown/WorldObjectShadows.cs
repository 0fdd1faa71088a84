/*
 * Asset that maps each shadow shape template to a sprite and holds a shared shadow colour.
 * GetShadow looks a template up in the entry list. The nested enums name the shape templates and
 * the ways a shadow can be set up.
 */
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/WorldObjectShadows")]
    public class WorldObjectShadows : EntityDefinition
    {
        [ValidateAllEnumValuesExceptDefaultUsed("template")]
        public List<ShadowEntry> entries;
        public Color color;

        [JetBrains.Annotations.Pure, JetBrains.Annotations.NotNull]
        public Sprite GetShadow(ShadowShapeTemplate template)
        {
            // This is a linear search that returns the first matching entry's sprite. First throws
            // InvalidOperationException if no entry has the template, for example None.
            return entries.First(e => e.template == template).sprite;
        }

        [Serializable]
        public class ShadowEntry
        {
            [ValidateNotDefault]
            public ShadowShapeTemplate template = ShadowShapeTemplate.None;

            [ValidateNotNull]
            public Sprite sprite;
        }

        public enum ShadowSetup
        {
            None,
            FromShapeTemplate = 10,
            Custom = 20,
        }

        public enum ShadowShapeTemplate
        {
            None,
            BuildingRegularRight = 10,
            BuildingRegularLeft = 11,
            BuildingLargeRight = 20,
            BuildingLargeLeft = 21,
            BuildingSmallRight = 30,
            BuildingSmallLeft = 31,
            BuildingRound = 40,
            BuildingTiny = 50,

            PropTree1 = 100,
            PropTree2 = 101,
            PropTree3 = 102,
            PropTree4 = 103,
            PropTree5 = 104,
        }
    }
}
