/*
 * Describes a ground tile type: its designation, display texts, prefab, sprite variants and what
 * the tile permits. The flags cover walking, building, road building and tree planting. Walking
 * and both kinds of building default to allowed, and tree planting defaults to off.
 */
using System.Collections.Generic;
using OdinExtraAttributes;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TileDefinition")]
    public class TileDefinition : EntityDefinition
    {
        public enum Designation
        {
            None = 0,
            LowGrasslands = 1,
            Water = 3,
            Sand = 4,
            Clay = 5,
            MidGrasslands = 6,
            HighGrasslands = 7,
            EmptyGrasslands = 8,
            Rocks = 9,
            DeepWater = 10
        }
        
        /// <summary>
        /// A constant shared by every tile type: three props per tile.
        /// </summary>
        public const int propsPerTile = 3;

        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation;

        [ValidateNotNegative]
        public int revision;

        [ValidateNotEmpty]
        public string displayName;

        [TextArea]
        [ValidateNotEmpty]
        [ValidateCodexText]
        public string displayDescription;

        [ValidateNotNull]
        public TileWorldObject prefab;

        [ValidatePositive]
        public int variants;

        public List<Sprite> sprites;
        /// <summary>
        /// Sprite used when the tile is tilled.
        /// </summary>
        public Sprite tilledSprite;
        public bool canWalk = true;
        public bool canBuildBuildings = true;
        public bool canBuildRoads = true;
        public bool canPlantTrees;
    }
}
