/*
 * A map tile that keeps a random art variant, a surface state and a rotation used to place props
 * around its centre. Surface changes and building removal recompute edge transitions for the tile
 * and its neighbours through the base class. GetEmptyPropCoord reads the props standing on the
 * tile to choose a free spot.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MicroTown
{
    [Saveable]
    public class Tile : TransitioningTile
    {
        [Save]
        public int Variant { get; private set; }

        [Save]
        public TileSurface CurrentSurface { get; private set; }

        /// <summary>
        /// Random rotation applied to the three prop sectors; it is saved, so every later call
        /// measures props against the same sector boundaries.
        /// </summary>
        [Save]
        private float _propAngleOffset;

        public Tile([NotNull] World owner, [NotNull] TileDefinition definition, TileCoord coord)
            : base(owner, coord.ToCoord(), definition)
        {
            // Random.Range with ints excludes the upper bound, so the variant is 0 to variants -
            // 1.
            Variant = Random.Range(0, definition.variants);
            CurrentSurface = TileSurface.Normal;
        }

        [LoadConstructor]
        public Tile() { }

        [CanBeNull, Pure]
        public Coord? GetEmptyPropCoord(
            bool ignoreNonBlocking,
            [CanBeNull] PropDefinition nonReplacable = null)
        {
            // The circle is split into three 120° sectors whose upper bounds are 2π/3, 4π/3 and
            // 2π; a prop lands in the first sector whose bound is above its angle, so with no
            // offset a prop at 3.0 rad fills sector 1.
            const int dirCount = 3;
            const float side = Mathf.PI * 2.0f / dirCount;

            var angles = new float[dirCount];
            var filled = new bool[dirCount];

            for (var i = 0; i < dirCount; i++)
            {
                angles[i] = side * (i + 1);
                filled[i] = false;
            }

            var entities = Owner.Props.GetAllAt(TileCoord);
            if (entities != null)
            {
                foreach (var prop in entities)
                {
                    // With ignoreNonBlocking set, props that do not block construction leave their
                    // sector free, except props of the nonReplacable definition, which still
                    // count.
                    if (ignoreNonBlocking && !prop.PropDefinition.blocksConstruction && prop.PropDefinition != nonReplacable)
                        continue;

                    // The angle is measured against the current offset, and a negative result is
                    // wrapped by one full turn.
                    var angle = TileCoord.ToCoord().AngleTo(prop.Coord) - _propAngleOffset;
                    if (angle < 0)
                        angle += Mathf.PI * 2.0f;

                    for (var i = 0; i < dirCount; i++)
                    {
                        if (angle >= angles[i])
                            continue;

                        filled[i] = true;
                        break;
                    }
                }
            }

            // No props at all? Randomize the angle offset.
            if (entities == null || !entities.Any())
            {
                // The offset spans ±π/3, half a sector either way.
                const float step = Mathf.PI * 2.0f / dirCount / 2;
                _propAngleOffset = Random.Range(-step, step);
            }

            var emptyCount = 0;
            for (var i = 0; i < dirCount; i++)
            {
                if (filled[i])
                    continue;

                emptyCount++;
            }

            // All three sectors taken means there is no free spot.
            if (emptyCount == 0)
                return null;

            // Walks to the target-th free sector in order, so each free sector is equally likely.
            var target = Random.Range(0, emptyCount);
            var current = 0;
            var chosen = 0.0f;

            for (var i = 0; i < dirCount; i++)
            {
                if (filled[i])
                    continue;

                if (current == target)
                {
                    chosen = angles[i];
                    break;
                }
                current++;
            }

            // The angle is the chosen sector's upper bound, shifted back by π/4 and forward by the
            // offset, with a random length of 0.25 to 0.3.
            return Coord.FromAngle(chosen - Mathf.PI / 4 + _propAngleOffset, Random.Range(0.25f, 0.3f));
        }

        public void ChangeSurface(TileSurface newSurface)
        {
            CurrentSurface = newSurface;

            // Passing true also refreshes the neighbours, whose edges depend on this tile.
            UpdateTransitions(true);
        }

        public void BuildingAdded(Building building)
        {
        }

        public void BuildingRemoved()
        {
            CurrentSurface = TileSurface.Normal;

            UpdateTransitions(true);
        }
    }
}
