/*
 * Builds square float grids of layered Perlin noise for the map, with IslandGenerator running
 * TerrainGenerator's steps in a fixed order. For terrain, the noise is made first. It is then
 * reshaped by distance from the centre through the lower and upper bound curves and pulled toward
 * the centre value range. It can optionally be flood-filled twice, so that land not joined to the
 * centre becomes 0 and water not joined to corner (0,0) becomes 0.01. Temperature and humidity
 * skip the reshaping and hole filling. Normalize, ClipToHex and FillHoles write into the array
 * they are given and return that same array.
 */
namespace MicroTown
{


    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using QuickCoord;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class IslandGenerator
    {
        [Pure]
        public float[,] GenerateTerrain(int width,
                                        int length,
                                        bool removeHoles,
                                        TerrainGenerator.Options options)
        {
            // TerrainGenerator has no fields, so each step only sees the array and options passed
            // to it.
            TerrainGenerator terrainGenerator = new TerrainGenerator();
            // Generate draws fresh random offsets, so two calls with equal options give different
            // grids.
            float[,] terrain = terrainGenerator.Generate(width, length, options);
            // ClipToHex runs before Normalize, so the normalisation range applies to values
            // already shaped by the bound curves.
            terrain = terrainGenerator.ClipToHex(terrain, width, length, options);
            terrain = terrainGenerator.Normalize(terrain, width, length, options.minCenterValue, options.maxCenterValue, options);
            if (removeHoles)
            {
                // Floods from the centre across cells above 0, and any land cell not reached, such
                // as a separate islet, is set to 0. Cells are reached only by stepping to
                // neighbours, so the centre cell counts as reached only if a land neighbour leads
                // back to it.
                terrain = terrainGenerator.FillHoles(width, length, (width / 2, length / 2), terrain,
                                                     f => f > 0, 0);
                // Runs after the first pass, so land zeroed there counts as water here. It stays 0
                // if it touches water reachable from corner (0,0); otherwise, like any enclosed
                // water, it is raised to 0.01.
                terrain = terrainGenerator.FillHoles(width, length, (0, 0), terrain,
                                                     f => f <= 0, 0.01f);
            }

            return terrain;
        }

        [Pure]
        public float[,] GenerateTemperature(int width,
                                            int length,
                                            TerrainGenerator.Options options)
        {
            TerrainGenerator terrainGenerator = new TerrainGenerator();
            // Same noise as terrain but without ClipToHex or hole filling, so values are only
            // pulled toward the centre range, not shaped by the distance bounds.
            float[,] terrain = terrainGenerator.Generate(width, length, options);
            terrain = terrainGenerator.Normalize(terrain, width, length, options.minCenterValue, options.maxCenterValue, options);
            return terrain;
        }

        [Pure]
        public float[,] GenerateHumidity(int width,
                                         int length,
                                         TerrainGenerator.Options options)
        {
            TerrainGenerator terrainGenerator = new TerrainGenerator();
            // Identical pipeline to GenerateTemperature; the fields differ only through the
            // options passed and the offsets Generate draws.
            float[,] terrain = terrainGenerator.Generate(width, length, options);
            terrain = terrainGenerator.Normalize(terrain, width, length, options.minCenterValue, options.maxCenterValue, options);
            return terrain;
        }
    }

    public class TerrainGenerator
    {
        /// <summary>
        /// Settings for one noise field. scale, passes and persistence drive Generate. The three
        /// curves are sampled at 1 minus the normalised centre distance, so their key at 1 applies
        /// at the centre and their key at 0 at distance halfBound. minCenterValue and
        /// maxCenterValue are the range Normalize pulls toward.
        /// </summary>
        public struct Options
        {
            public readonly float scale;
            public readonly int passes;
            public readonly float persistence;

            public readonly AnimationCurve upperBound;
            public readonly AnimationCurve lowerBound;
            public readonly AnimationCurve normalizationRange;
            
            public readonly float minCenterValue;
            public readonly float maxCenterValue;

            public Options(float scale,
                           int passes,
                           float persistence,
                           AnimationCurve upperBound,
                           AnimationCurve lowerBound,
                           AnimationCurve normalizationRange,
                           float minCenterValue,
                           float maxCenterValue)
            {
                this.scale = scale;
                this.passes = passes;
                this.persistence = persistence;
                this.lowerBound = lowerBound;
                this.normalizationRange = normalizationRange;
                this.minCenterValue = minCenterValue;
                this.maxCenterValue = maxCenterValue;
                this.upperBound = upperBound;
            }
        }

        /// <summary>
        /// Pulls each value toward [min, max] by a fraction read from normalizationRange at the
        /// cell's closeness to the centre. A multiplier of 1 clamps to the range, and 0 or below
        /// leaves the value as is. Example: value 0.9, max 0.7, multiplier 0.5 gives 0.9 - 0.2 *
        /// 0.5 = 0.8.
        /// </summary>
        public float[,] Normalize(float[,] values,
                                  int width,
                                  int length,
                                  float min,
                                  float max,
                                  Options options
                                  )
        {
            // Half the shorter side, so distance divided by it is 0 at the centre and 1 at that
            // radius. Further out it exceeds 1, and the curves are then sampled below 0.
            var halfBound = Mathf.Min(width, length) / 2f;

            for (int y = 0; y < length; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Integer division puts the centre at (width / 2, length / 2), e.g. (5, 5) for
                    // an 11 by 11 grid.
                    var normalizedCenterDistance = TileCoord.TileDistanceTo(x, y, width / 2, length / 2) / halfBound;

                    var boundMultiplier = options.normalizationRange.Evaluate(1 - normalizedCenterDistance);

                    if (boundMultiplier > 0)
                    {
                        if (values[x, y] > max)
                        {
                            values[x, y] -= (values[x, y] - max) * boundMultiplier;
                        }
                        else if (values[x, y] < min)
                        {
                            values[x, y] += (min - values[x, y]) * boundMultiplier;
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Breadth-first flood from start over neighbouring cells that pass valueCheck, then
        /// overwrites every passing cell the flood did not reach with newValue. The start cell need
        /// not pass valueCheck itself, since it only seeds the first wave.
        /// </summary>
        public float[,] FillHoles(int width, int length, (int x, int y) start, float[,] values, Func<float, bool> valueCheck, float newValue)
        {
            var processed = new bool[width, length];
            // queue collects the next wave while aux holds a copy of the current one, so queue can
            // be cleared and refilled as aux is walked.
            var queue = new List<(int x, int y)>() {start};
            var shifts = DirectionUtils.GetAllDirectionShifts(false);
            var aux = new List<(int x, int y)>();
            
            do
            {
                aux.Clear();
                aux.AddRange(queue);
                queue.Clear();

                for (int j = 0; j < aux.Count; j++)
                {
                    for (int i = 0; i < shifts.Count; i++)
                    {
                        var xx = aux[j].x + shifts[i].Item1;
                        var yy = aux[j].y + shifts[i].Item2;
                        if (xx >= 0 && yy >= 0 && xx < width && yy < length)
                        {
                            // Marking a cell when it is queued keeps it out of later waves, which
                            // is what lets the loop end once a wave finds nothing new.
                            if (valueCheck(values[xx, yy]) && !processed[xx, yy])
                            {
                                processed[xx, yy] = true;
                                queue.Add((xx, yy));
                            }
                        }
                    }
                }
                
            } while (queue.Count > 0);

            for (int y = 0; y < length; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Cells that fail valueCheck are never overwritten, whether reached or not.
                    if (valueCheck(values[x, y]) && !processed[x, y])
                    {
                        values[x, y] = newValue;
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Remaps each value from [0, 1] into [lowerBound, upperBound], read from the curves at the
        /// cell's closeness to the centre. Example: value 0.5 with lower 0 and upper 0.4 becomes
        /// 0.2. Where the two curves give equal values, every cell there gets that value.
        /// </summary>
        [Pure]
        [NotNull]
        public float[,] ClipToHex(float[,] square,
                                  int width,
                                  int length,
                                  Options options)
        {
            var halfBound = Mathf.Min(width, length) / 2f;

            for (int y = 0; y < length; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var normalizedCenterDistance = TileCoord.TileDistanceTo(x, y, width / 2, length / 2) / halfBound;

                    var value = square[x, y];

                    var lowerBound = options.lowerBound.Evaluate(1 - normalizedCenterDistance);
                    var upperBound = options.upperBound.Evaluate(1 - normalizedCenterDistance);
                    value = lowerBound + value * (upperBound - lowerBound);
                    square[x, y] = value;
                }
            }

            return square;
        }

        /// <summary>
        /// Sums options.passes layers of Perlin noise, each at double the frequency and persistence
        /// times the amplitude of the one before. It then divides by the summed amplitudes, so the
        /// result stays in the range of a single sample. Example: 3 passes with persistence 0.5 use
        /// amplitudes 1, 0.5 and 0.25, which sum to 1.75. passes must be at least 1, since the
        /// divisor starts at 0.
        /// </summary>
        [Pure]
        [NotNull]
        public float[,] Generate(int width,
                                 int length,
                                 Options options)
        {
            // Offsets drawn from Unity's shared Random state shift where the noise is sampled,
            // giving a different field per call. The same offsets are used for every cell and
            // pass.
            var xOffset = Random.Range(100f, 10000f);
            var yOffset = Random.Range(100f, 10000f);

            var values = new float[width, length];

            for (int y = 0; y < length; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var currentFrequency = 1f;
                    var currentAmplitude = 1f;
                    var currentMaxValue = 0f;
                    var z = 0f;
                    for (int i = 0; i < options.passes; i++)
                    {
                        // Coordinates are scaled to [0, 1) per axis, so scale sets how much noise
                        // spans the grid regardless of its size.
                        var normalizedX = ((float) x / width);
                        var normalizedY = ((float) y / length);
                        z += Mathf.Clamp(
                                         Mathf.PerlinNoise((normalizedX + xOffset) * currentFrequency * options.scale,
                                                           (normalizedY + yOffset) * currentFrequency * options.scale), -1,
                                         1) * currentAmplitude;
                        currentMaxValue += currentAmplitude;
                        currentAmplitude *= options.persistence;
                        // Doubling the frequency each pass adds finer detail, while persistence
                        // below 1 makes each finer layer weigh less.
                        currentFrequency *= 2;
                    }

                    values[x, y] = z / currentMaxValue;
                }
            }

            return values;
        }
    }

}
