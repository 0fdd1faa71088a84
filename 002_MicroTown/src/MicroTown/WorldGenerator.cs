/*
 * Builds an island world and can place a large ready-made town on it. Generate reads the first
 * level-generation entry and samples three noise grids: elevation, temperature and humidity. It
 * turns each cell inside a central disc into a tile definition and smooths stray tiles with
 * repeated Cleanup passes, which use GetMostUsed. It then adds the tiles to the world, scatters
 * trees, flowers and shrubbery using the same grids, and places a town hall, stocked storage and
 * the starting population. Prebuild is static and needs only the world's size plus the shared
 * definitions: it adds production clusters, roads, a zombie horde with its crypt and corpse
 * buildings, then enables every building slot. Both methods place things relative to the same
 * offset, which centres an 80-by-80 layout block, and both read every definition through
 * DefinitionManager.Instance.
 */
using System;
using System.Collections.Generic;
using QuickCoord;
using UnityEngine;
using Random = UnityEngine.Random;
using TileCoord = QuickCoord.TileCoord;
namespace MicroTown
{
    /// <summary>
    /// Has no fields. Generate reads only its arguments and DefinitionManager.Instance, writes the
    /// three noise grids to __GenerationDebug and fills the World it is given. Cleanup and
    /// GetMostUsed are private helpers that Generate calls.
    /// </summary>
    public class WorldGenerator
    {
        /// <summary>
        /// Fills a World in a fixed order: noise grids, tile classification, cleanup passes, tile
        /// placement, decoration props, then the starting town. The tile grid is size by size, but
        /// the placement loops run over world.Width and world.Length. The noise grids are built
        /// from the world dimensions, yet the classification loop reads them with indices below
        /// size. So size is expected to match both dimensions.
        /// </summary>
        public void Generate(int size, World world)
        {
            // Only the first level-generation entry is used; every threshold below comes from its
            // terrain, temperature, humidity and features groups.
            var genOptions = DefinitionManager.Instance.levelGenerationOptions.entries[0];
            
            var generator = new IslandGenerator();
            // Each configured noise scale is given per 80 tiles and is stretched to the requested
            // size. For example, a configured scale of 4 with size 160 becomes 4 / 80 × 160 = 8.
            // The remaining options are passed through unchanged.
            var terrainOptions = new TerrainGenerator.Options(genOptions.terrain.scale / 80f * size, genOptions.terrain.passes, genOptions.terrain.persistence, genOptions.terrain.upperBound, genOptions.terrain.lowerBound, genOptions.terrain.normalizationRange, genOptions.terrain.minCenterValue, genOptions.terrain.maxCenterValue);
            // Elevation grid, indexed [x, y]. In the classification loop, strictly positive values
            // become land and zero or below become water.
            var terrain = generator.GenerateTerrain(world.Width, world.Length, true, terrainOptions);
            // The grid is kept on __GenerationDebug so it can be inspected after generation; each
            // call replaces the previous one. The temperature and humidity grids below are stored
            // the same way.
            __GenerationDebug.lastTerrain = terrain;

            // The options variable is reused. Temperature gets its own option group, scaled to the
            // size exactly as the elevation options were.
            terrainOptions = new TerrainGenerator.Options(genOptions.temperature.scale / 80f * size, genOptions.temperature.passes, genOptions.temperature.persistence, genOptions.temperature.upperBound, genOptions.temperature.lowerBound, genOptions.temperature.normalizationRange, genOptions.temperature.minCenterValue, genOptions.temperature.maxCenterValue);
            // Temperature decides sand versus clay, rocks, the grassland grade and tree density.
            var temperature = generator.GenerateTemperature(world.Width, world.Length, terrainOptions);
            __GenerationDebug.lastTemperature = temperature;
            
            // Humidity is only read when placing props: it picks between the two tree kinds and
            // gates flowers and shrubbery.
            terrainOptions = new TerrainGenerator.Options(genOptions.humidity.scale / 80f * size, genOptions.humidity.passes, genOptions.humidity.persistence, genOptions.humidity.upperBound, genOptions.humidity.lowerBound, genOptions.humidity.normalizationRange, genOptions.humidity.minCenterValue, genOptions.humidity.maxCenterValue);
            var humidity = generator.GenerateHumidity(world.Width, world.Length, terrainOptions);
            __GenerationDebug.lastHumidity = humidity;
            
            // A null cell means no tile. Cells outside the island disc stay null through every
            // later stage, and both the tile loop and the prop loop skip them.
            var tiles = new TileDefinition[size, size];
            // Looked up once and reused for every cell.
            var tileDefs = DefinitionManager.Instance.tileDefinitions;
            
            var copy = new TileDefinition[size, size];
            // Classifies each cell by elevation band first and temperature second. Every branch
            // assigns exactly one definition, so def is always set for a cell inside the disc.
            for (var x = 0; x < size; x++)
            {
                for (var y = 0; y < size; y++)
                {
                    // Keeps the island round: a cell whose tile distance from the centre (size /
                    // 2, size / 2) is more than size / 2 is left null. With size 100 the centre is
                    // (50, 50), and any cell farther than 50 tiles away is dropped.
                    if (QuickCoord.TileCoord.TileDistanceTo(x, y, size / 2, size / 2) > size / 2)
                    {
                        continue;
                    }
                    var elevation = terrain[x, y];
                    var temp = temperature[x, y];
                    TileDefinition def;
                    // Land needs strictly positive elevation, so a cell at exactly 0 falls to the
                    // water branch.
                    if (elevation > 0f)
                    {
                        // Lowest land band, below sandElevationLimit. Temperature above
                        // clayTemperatureLimit gives clay; anything else, including a value equal
                        // to the limit, gives sand.
                        if (elevation < genOptions.features.sandElevationLimit)
                        {
                            if (temp > genOptions.features.clayTemperatureLimit)
                            {
                                def = tileDefs.GetDefinition(TileDefinition.Designation.Clay);
                            }
                            else
                            {
                                def = tileDefs.GetDefinition(TileDefinition.Designation.Sand);
                            }
                        }
                        else if (elevation < genOptions.features.emptyGrasslandsElevationLimit)
                        {
                            // Middle band, from sandElevationLimit up to
                            // emptyGrasslandsElevationLimit. Cells colder than
                            // rocksTemperatureLimit become rocks and the rest become empty
                            // grasslands; no temperature in this band yields the graded
                            // grasslands.
                            if (temp < genOptions.features.rocksTemperatureLimit)
                            {
                                def = tileDefs.GetDefinition(TileDefinition.Designation.Rocks);
                            }
                            else
                            {
                                def = tileDefs.GetDefinition(TileDefinition.Designation.EmptyGrasslands);
                            }
                        }
                        else if (temp < genOptions.features.rocksTemperatureLimit)
                        {
                            // Highest band. The rocks check runs before the grassland checks, so a
                            // cold cell becomes rocks even if a grassland limit would also match.
                            def = tileDefs.GetDefinition(TileDefinition.Designation.Rocks);
                        }
                        else if (temp > genOptions.features.highGrasslandsTemperatureLimit)
                        {
                            // High grasslands are tested before mid grasslands. Take a mid limit
                            // of 0.3 and a high limit of 0.6 on a cell above the rocks limit: a
                            // temperature of 0.7 gives high, 0.5 gives mid and 0.2 gives low.
                            def = tileDefs.GetDefinition(TileDefinition.Designation.HighGrasslands);
                        }
                        else if (temp > genOptions.features.midGrasslandsTemperatureLimit)
                        {
                            def = tileDefs.GetDefinition(TileDefinition.Designation.MidGrasslands);
                        }
                        else
                        {
                            // Fallback for cells that passed the rocks check but are at or below
                            // midGrasslandsTemperatureLimit.
                            def = tileDefs.GetDefinition(TileDefinition.Designation.LowGrasslands);
                        }
                    }
                    else
                    {
                        // Water depth ignores temperature. Elevation below deepWaterElevationLimit
                        // is deep water; elevation from that limit up to 0 is plain Water.
                        def = elevation < genOptions.features.deepWaterElevationLimit ? tileDefs.GetDefinition(TileDefinition.Designation.DeepWater) : tileDefs.GetDefinition(TileDefinition.Designation.Water);
                    }

                    tiles[x, y] = def;
                    copy[x, y] = def;
                }
            }

            // Each pass returns a new grid built from the previous one, so the number of passes
            // decides how far smoothing spreads. With cleanupIterations of 0, the raw
            // classification is kept.
            for (var i = 0; i < genOptions.features.cleanupIterations; i++)
            {
                // Reassigning tiles makes the next pass read this pass's output.
                tiles = Cleanup(size, tiles, genOptions);
            }

            // Tiles are added to the world only after every cleanup pass has run.
            for (var x = 0; x < world.Width; x++)
            {
                for (var y = 0; y < world.Length; y++)
                {
                    // Indexing tiles with world coordinates assumes the grid is at least
                    // world.Width by world.Length, the same extent as the noise grids.
                    var def = tiles[x, y];
                    // Cells outside the disc are null and get no tile, so the world stays empty
                    // there.
                    if (def == null)
                    {
                        continue;
                    }
                    // TileCoord here is the QuickCoord type, through the alias at the top of the
                    // file.
                    world.Tiles.AddTile(def, new TileCoord(x, y));
                }
            }


            // Definition sets are fetched once from the shared manager and reused for every cell
            // and building below.
            var propDefinitions = DefinitionManager.Instance.propDefinitions;
            var buildingDefinitions = DefinitionManager.Instance.buildingDefinitions;
            var roadDefinitions = DefinitionManager.Instance.roadDefinitions;
            var unitDefinitions = DefinitionManager.Instance.unitDefinitions;
            var itemDefinitions = DefinitionManager.Instance.itemDefinitions;

            // Four prop kinds are placed: two kinds of tree, flowers and shrubbery.
            var tree = propDefinitions.GetDefinition(PropDefinition.Designation.Tree);
            var evergreen = propDefinitions.GetDefinition(PropDefinition.Designation.Evergreen);
            var flowers = propDefinitions.GetDefinition(PropDefinition.Designation.Flowers);
            var shrubbery = propDefinitions.GetDefinition(PropDefinition.Designation.Shrubbery);

            // Decoration pass over the finished tiles. For each cell with a tile it tries trees
            // first, then flowers, then shrubbery, and each later step sees the props the earlier
            // steps added.
            for (var x = 0; x < world.Width; x++)
            {
                for (var y = 0; y < world.Length; y++)
                {
                    // Checked against the local grid, so it matches exactly the cells that
                    // received a tile above.
                    if (tiles[x, y] == null) continue;
                    
                    var coord = new TileCoord(x, y);
                    // When the world started without tiles, the first tile at this coordinate is
                    // the one added above, since one tile is added per cell.
                    var tile = world.Tiles.GetFirstAt(coord);
                    // Both thresholds are strict: trees need elevation above treeElevationLimit
                    // and temperature above treeTemperatureLimit. The tile's definition must also
                    // allow trees.
                    if (terrain[x, y] > genOptions.features.treeElevationLimit && temperature[x, y] > genOptions.features.treeTemperatureLimit)
                    {
                        if (tile.TileDefinition.canPlantTrees)
                        {
                            // Density is 0 at treeTemperatureLimit, 1 at
                            // treeDensityTemperatureLimit, and keeps growing past 1 above that.
                            // With limits of 0.2 and 0.6, a temperature of 0.5 gives (0.5 − 0.2) /
                            // (0.6 − 0.2) = 0.75.
                            var density = (temperature[x, y] - genOptions.features.treeTemperatureLimit) / (genOptions.features.treeDensityTemperatureLimit - genOptions.features.treeTemperatureLimit);
                            // Unity's integer Random.Range excludes its upper bound and returns
                            // the lower bound when both are equal, so at least one tree is
                            // attempted. Density 0.75 gives CeilToInt(2.25) = 3, so 1 or 2
                            // attempts; density 0.2 gives CeilToInt(0.6) = 1, so exactly 1.
                            var max = Random.Range(1, Mathf.CeilToInt(3f * density));
                            for (var t = 0; t < max; t++)
                            {
                                // Asks the tile for a free prop offset. The result is relative to
                                // the tile and is added to tile.TileCoord before placing.
                                var emptyCoord = tile.GetEmptyPropCoord(false);
                                // When no free offset is found, only this attempt is skipped; the
                                // loop goes on and the remaining attempts ask again.
                                if (!emptyCoord.HasValue)
                                {
                                    continue;
                                }

                                Prop prop;
                                // Humidity picks the tree kind. At or below
                                // treeEvergreenHumidityStart only the plain tree is placed; at or
                                // above treeEvergreenHumidityEnd only the evergreen; in between, a
                                // random mix.
                                if (humidity[x, y] > genOptions.features.treeEvergreenHumidityStart)
                                {
                                    if (humidity[x, y] < genOptions.features.treeEvergreenHumidityEnd)
                                    {
                                        // Random.value lies in [0, 1], so the chance of an
                                        // evergreen is about 1 minus the gap to the end limit.
                                        // With an end of 0.8 and humidity of 0.7 the threshold is
                                        // 0.1, so roughly nine trees in ten are evergreens; at
                                        // humidity 0.5 that drops to about seven in ten.
                                        var rand = Random.value > genOptions.features.treeEvergreenHumidityEnd - humidity[x, y];
                                        // The placement position is the tile's coordinate plus the
                                        // free offset, the same as for every prop kind in this
                                        // loop.
                                        prop = world.Props.AddProp(rand ? evergreen : tree, tile.TileCoord + emptyCoord.Value);
                                    }
                                    else
                                    {
                                        prop = world.Props.AddProp(evergreen, tile.TileCoord + emptyCoord.Value);
                                    }
                                }
                                else
                                {
                                    prop = world.Props.AddProp(tree, tile.TileCoord + emptyCoord.Value);
                                }
                                // Each generated tree gets GrowFully; the flowers and shrubbery
                                // below are added without it.
                                prop.GrowFully();
                            }
                        }
                    }
                    // Flowers need humidity strictly between the two limits and a tile that allows
                    // trees. They are considered even on tiles that just received trees.
                    if (humidity[x, y] > genOptions.features.flowersHumidityLowerLimit && humidity[x, y] < genOptions.features.flowersHumidityUpperLimit)
                    {
                        if (tile.TileDefinition.canPlantTrees)
                        {
                            // Any prop on the tile whose definition blocks construction rules out
                            // flowers here. This includes trees placed just above, if their
                            // definition has blocksConstruction set.
                            if (!world.Props.AnyAt(coord, p => p.PropDefinition.blocksConstruction))
                            {
                                // Gives 1 to 3 attempts, because the upper bound is excluded.
                                var max = Random.Range(1, 4);
                                for (var t = 0; t < max; t++)
                                {
                                    var emptyCoord = tile.GetEmptyPropCoord(false);
                                    if (!emptyCoord.HasValue)
                                    {
                                        continue;
                                    }

                                    // Flowers are added without GrowFully, and the returned prop
                                    // is not kept.
                                    world.Props.AddProp(flowers, tile.TileCoord + emptyCoord.Value);
                                }
                            }
                        }
                    }
                    // Shrubbery follows the same rules as flowers, with its own humidity band. It
                    // runs after flowers, so flowers that block construction suppress it, and
                    // flowers that took free offsets leave fewer for it.
                    if (humidity[x, y] > genOptions.features.shrubberyHumidityLowerLimit && humidity[x, y] < genOptions.features.shrubberyHumidityUpperLimit)
                    {
                        if (tile.TileDefinition.canPlantTrees)
                        {
                            if (!world.Props.AnyAt(coord, p => p.PropDefinition.blocksConstruction))
                            {
                                var max = Random.Range(1, 4);
                                for (var t = 0; t < max; t++)
                                {
                                    var emptyCoord = tile.GetEmptyPropCoord(false);
                                    if (!emptyCoord.HasValue)
                                    {
                                        continue;
                                    }

                                    world.Props.AddProp(shrubbery, tile.TileCoord + emptyCoord.Value);
                                }
                            }
                        }
                    }
                }
            }

            // Offset that centres an 80-by-80 layout block in the world. With a width of 120 it is
            // (120 − 80) / 2 = 20, so layout position 40 lands on tile 60, the centre. Integer
            // division rounds an odd remainder down, and a world narrower than 80 gives a negative
            // offset.
            var tileX = (world.Width - 80) / 2;
            var tileY = (world.Length - 80) / 2;

            #region Vanilla builds
            
            // The town hall sits at layout (40, 40), the centre of the block. Every building in
            // this method is added directly in the Ready state.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.TownHall), new Coord(tileX + 40, tileY + 40), BaseBuilding.State.Ready);
            // AddBuilding returns the new building, so its storage can be set up and filled.
            var granary = world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary), new Coord(tileX + 41, tileY + 43), BaseBuilding.State.Ready);
            // The storage item is set before any item is stocked, so the carrots added next match
            // what the granary holds.
            granary.ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Carrot));
            // Fills half of the granary's storageSpace, using integer division: a capacity of 15
            // gives 7 carrots, and a capacity of 1 gives none.
            for (int i = 0; i < granary.BuildingDefinition.storageSpace / 2; i++)
            {
                // Each item is created at the granary's coordinate and told it is stocked there,
                // and then the granary is handed the item, so both sides record the link.
                var entity = world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Carrot), granary.Coord);
                entity.StockedToBuildingAsStorage(granary, granary.Coord);
                granary.StockStorageItem(entity);
            }
            // A second granary beside the first holds tomatoes and is filled the same way, to half
            // its capacity.
            var granary2 = world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary), new Coord(tileX + 42, tileY + 43), BaseBuilding.State.Ready);
            granary2.ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tomato));
            for (int i = 0; i < granary2.BuildingDefinition.storageSpace / 2; i++)
            {
                var entity = world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tomato), granary2.Coord);
                entity.StockedToBuildingAsStorage(granary2, granary2.Coord);
                granary2.StockStorageItem(entity);
            }
            // Warehouses get fixed counts rather than a share of capacity: 40 planks here, and 25
            // stone slabs in the next one.
            var warehouse = world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Warehouse), new Coord(tileX + 37, tileY + 39), BaseBuilding.State.Ready);
            warehouse.ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Plank));
            for (int i = 0; i < 40; i++)
            {
                var entity = world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Plank), warehouse.Coord);
                entity.StockedToBuildingAsStorage(warehouse, warehouse.Coord);
                warehouse.StockStorageItem(entity);
            }
            // Second warehouse, directly beside the first and stocked the same way, with stone
            // slabs.
            var warehouse2 = world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Warehouse), new Coord(tileX + 37, tileY + 38), BaseBuilding.State.Ready);
            warehouse2.ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.StoneSlab));
            for (int i = 0; i < 25; i++)
            {
                var entity = world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.StoneSlab), warehouse2.Coord);
                entity.StockedToBuildingAsStorage(warehouse2, warehouse2.Coord);
                warehouse2.StockStorageItem(entity);
            }
            
            // The starting population comes from globalValues; a value of 0 adds no units.
            for (int i = 0; i < DefinitionManager.Instance.globalValues.startingPopulation; i++)
            {
                // Every villager uses the first unit definition and is placed around layout (41,
                // 40) with RandomShift(3f), so they spread out next to the town hall.
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            #endregion
        }
        
        /// <summary>
        /// One smoothing pass. It reads only the input grid and writes a new one, so a cell changed
        /// early in the pass does not affect how its neighbours are judged later in the same pass.
        /// </summary>
        private TileDefinition[,] Cleanup(int size, TileDefinition[,] tiles, LevelGenerationOptions.Entry genOptions)
        {
            // Starts from a full copy, so every cell the loop skips or leaves alone keeps its
            // definition, including the null cells outside the island.
            var result = new TileDefinition[size, size];
            for (var x = 0; x < size; x++)
            {
                for (var y = 0; y < size; y++)
                {
                    result[x, y] = tiles[x, y];
                }
            }
            // Fetched once per pass; each entry is an (x, y) shift to a neighbour.
            var dirs = DirectionUtils.GetAllDirectionShifts();
            // A single counting map is reused for every cell rather than allocated per cell.
            var neighbours = new Dictionary<TileDefinition, int>();
            for (var x = 0; x < size; x++)
            {
                for (var y = 0; y < size; y++)
                {
                    // Only cells whose tile distance from the centre is below size / 2 − 5 are
                    // smoothed, so a band inside the rim is never changed. Neighbours become
                    // dictionary keys, which cannot be null. So the cell must sit well inside the
                    // filled disc, outside which cells are null. With size 100, only cells closer
                    // than 45 tiles are considered.
                    if (QuickCoord.TileCoord.TileDistanceTo(x, y, size / 2, size / 2) >= size / 2 - 5)
                    {
                        continue;
                    }

                    // Counts from the previous cell are dropped before counting this one.
                    neighbours.Clear();
                    // The current definition is read from the input grid, like its neighbours.
                    var current = tiles[x, y];
                    foreach (var dir in dirs)
                    {
                        // Neighbours come from the input grid too. With six grass and two water
                        // neighbours, the map ends as grass → 6, water → 2.
                        var tile = tiles[x + dir.Item1, y + dir.Item2];
                        if (neighbours.ContainsKey(tile))
                        {
                            neighbours[tile]++;
                        }
                        else
                        {
                            // The first time a definition is seen, its count starts at 1.
                            neighbours.Add(tile, 1);
                        }
                    }

                    // Zero when no neighbour shares the current definition.
                    var currentMatchingNeighbours = neighbours.ContainsKey(current) ? neighbours[current] : 0;
                    // A negative consumeSimilarLimit turns smoothing off. Otherwise a tile with at
                    // most that many matching neighbours is replaced. With a limit of 1, a water
                    // tile with one water neighbour and five grass neighbours is replaced; one
                    // with two water neighbours stays.
                    if (genOptions.features.consumeSimilarLimit >= 0 && currentMatchingNeighbours <= genOptions.features.consumeSimilarLimit)
                    {
                        // Only walkable definitions may replace a tile, so smoothing never turns a
                        // cell into a definition whose canWalk is false.
                        var mostUsed = GetMostUsed(neighbours, d => d.canWalk);
                        // When no neighbour is walkable, the tile keeps its definition.
                        if (mostUsed != null)
                        {
                            // Writes only to result, so later cells in this pass still see the
                            // original value in tiles.
                            result[x, y] = mostUsed;
                        }
                    }
                }
            }

            // A fresh grid is returned each pass, and the input grid is not modified.
            return result;
        }


        /// <summary>
        /// Returns the usable definition with the highest neighbour count. Returns null when the
        /// map is empty or no key passes usable.
        /// </summary>
        private TileDefinition GetMostUsed(Dictionary<TileDefinition, int> neighbours, Func<TileDefinition, bool> usable)
        {
            // Null with a count of zero means nothing has been chosen yet.
            TileDefinition mostUsed = null;
            var usages = 0;
            foreach (var pair in neighbours)
            {
                // Unusable definitions are skipped however common they are; in Cleanup, that means
                // definitions without canWalk never spread.
                if (!usable(pair.Key))
                {
                    continue;
                }
                // The first usable key is always taken, and a later key replaces it only with a
                // strictly higher count. On a tie, the key that comes earlier in dictionary
                // enumeration order wins.
                if (mostUsed == null || pair.Value > usages)
                {
                    mostUsed = pair.Key;
                    usages = pair.Value;
                }
            }

            // Null here makes Cleanup leave the cell unchanged.
            return mostUsed;
        }


        /// <summary>
        /// Places a large finished settlement on an existing world: villagers in batches, many
        /// Ready production clusters, loose and stocked items, roads, a zombie horde with its
        /// crypt, and corpse buildings. It finishes by opening every building slot. It does no tile
        /// or occupancy checks of its own; positions are passed straight to AddBuilding, AddRoad
        /// and AddProp.
        /// </summary>
        public static void Prebuild(World world)
        {
            var propDefinitions = DefinitionManager.Instance.propDefinitions;
            var buildingDefinitions = DefinitionManager.Instance.buildingDefinitions;
            var roadDefinitions = DefinitionManager.Instance.roadDefinitions;
            var unitDefinitions = DefinitionManager.Instance.unitDefinitions;
            var itemDefinitions = DefinitionManager.Instance.itemDefinitions;
            
            // Same centring offset as Generate, so layout coordinates here match the ones Generate
            // uses.
            var tileX = (world.Width - 80) / 2;
            var tileY = (world.Length - 80) / 2;
            
            #region Vanilla builds
            
            // Villagers arrive in batches, most of them after a cluster. All use the first unit
            // definition and are spread with RandomShift around layout (41, 40), the same spawn
            // spot as in Generate.
            for (var i = 0; i < 24; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            
            //Woodcutter Complex
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Lumberjack), new Coord(tileX + 37, tileY + 42), BaseBuilding.State.Ready);
            // Two lumberjacks, a sawmill with a saw horse, a forester, an arborist, three tree
            // nurseries and a woodcutter, all Ready. Twelve villagers and 8 loose logs follow.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Lumberjack), new Coord(tileX + 37, tileY + 43), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Sawmill), new Coord(tileX + 37, tileY + 40), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.SawHorse), new Coord(tileX + 38, tileY + 41), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Forester), new Coord(tileX + 39, tileY + 44), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Arborist), new Coord(tileX + 40, tileY + 43), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.TreeNursery), new Coord(tileX + 41, tileY + 44), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.TreeNursery), new Coord(tileX + 42, tileY + 45), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.TreeNursery), new Coord(tileX + 42, tileY + 44), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Woodcutter), new Coord(tileX + 41, tileY + 45), BaseBuilding.State.Ready);
            // Twelve more villagers for the woodcutter cluster.
            for (var i = 0; i < 12; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            for (var i = 0; i < 8; i++)
            {
                // Logs are added loose at one coordinate, not stocked into any building.
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Log), new Coord(tileX + 38, tileY + 42));
            }


            
            //Stone Quarry
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Quarry), new Coord(tileX + 46, tileY + 38), BaseBuilding.State.Ready);
            // AddBuilding's return value is used directly, so ChangeProductionItem sets each
            // mine's output at once; both mines in this cluster produce stone.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mine), new Coord(tileX + 46, tileY + 37), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Stone));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mine), new Coord(tileX + 47, tileY + 38), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Stone));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mason), new Coord(tileX + 45, tileY + 39), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mason), new Coord(tileX + 44, tileY + 38), BaseBuilding.State.Ready);
            for (var i = 0; i < 8; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }

            //Iron Smeltery
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Quarry), new Coord(tileX + 36, tileY + 35), BaseBuilding.State.Ready);
            // Two iron-ore mines and two coal mines, each pair beside a quarry, supply a smeltery
            // with two furnaces. A smith with two forges is set to make tools.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mine), new Coord(tileX + 36, tileY + 34), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.IronOre));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mine), new Coord(tileX + 36, tileY + 33), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.IronOre));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Quarry), new Coord(tileX + 40, tileY + 36), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mine), new Coord(tileX + 38, tileY + 34), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Coal));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mine), new Coord(tileX + 39, tileY + 35), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Coal));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Smeltery), new Coord(tileX + 41, tileY + 35), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Furnace), new Coord(tileX + 41, tileY + 34), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Furnace), new Coord(tileX + 42, tileY + 35), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Smith), new Coord(tileX + 42, tileY + 38), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Forge), new Coord(tileX + 42, tileY + 37), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tool));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Forge), new Coord(tileX + 43, tileY + 38), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tool));
            // Twenty-four villagers for the iron and tool lines.
            for (var i = 0; i < 24; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            // Tool warehouse. Its storage item is set before stocking, and its 10 tools are
            // created at layout (39, 39) and then stocked to the warehouse's own coordinate.
            var toolWarehouse = world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Warehouse), new Coord(tileX + 41, tileY + 37), BaseBuilding.State.Ready);
            toolWarehouse.ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tool));
            for (int i = 0; i < 10; i++)
            {
                var entity = world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tool), new Coord(tileX + 39, tileY + 39));
                entity.StockedToBuildingAsStorage(toolWarehouse, toolWarehouse.Coord);
                toolWarehouse.StockStorageItem(entity);
            }
            // Loose stock for the iron line: 16 coal, 8 iron ore, 8 iron ingots and 36 more tools.
            // Each pile sits at one coordinate and is not stocked anywhere.
            for (int i = 0; i < 16; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Coal), new Coord(tileX + 39, tileY + 34));
            }
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.IronOre), new Coord(tileX + 35, tileY + 33));
            }
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.IronIngot), new Coord(tileX + 43, tileY + 37));
            }
            for (int i = 0; i < 36; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tool), new Coord(tileX + 39, tileY + 37));
            }
            
            //Farmer Center
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Farm), new Coord(tileX + 46, tileY + 47), BaseBuilding.State.Ready);
            // Two farms with six wheat fields and a windmill; 8 loose wheat follow near layout
            // (46, 45).
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Farm), new Coord(tileX + 47, tileY + 46), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 46, tileY + 48), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Wheat));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 47, tileY + 49), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Wheat));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 47, tileY + 48), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Wheat));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 48, tileY + 47), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Wheat));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 48, tileY + 46), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Wheat));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 49, tileY + 47), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Wheat));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Windmill), new Coord(tileX + 45, tileY + 45), BaseBuilding.State.Ready);
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Wheat), new Coord(tileX + 46, tileY + 45));
            }
            
            //Flour Process
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Well), new Coord(tileX + 44, tileY + 46), BaseBuilding.State.Ready);
            // Bread chain: a well, a bakery with two ovens, 8 loose flour and a granary for bread.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Bakery), new Coord(tileX + 43, tileY + 43), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Oven), new Coord(tileX + 44, tileY + 43), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Oven), new Coord(tileX + 43, tileY + 42), BaseBuilding.State.Ready);
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Flour), new Coord(tileX + 44, tileY + 44));
            }
            // The return value goes straight into ChangeStorageItem, so this granary is set to
            // bread and starts empty.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary), new Coord(tileX + 43, tileY + 44), BaseBuilding.State.Ready).ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Bread));
            
            //Gardener Center
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Gardener), new Coord(tileX + 51, tileY + 47), BaseBuilding.State.Ready);
            // Two gardeners, each with two garden plots, one pair for carrots and one for
            // tomatoes. A granary for each crop is set to store it but left empty.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 51, tileY + 48), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Carrot));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 52, tileY + 48), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Carrot));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary), new Coord(tileX + 49, tileY + 45), BaseBuilding.State.Ready).ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Carrot));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Gardener), new Coord(tileX + 52, tileY + 46), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 53, tileY + 47), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tomato));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 53, tileY + 46), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tomato));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary), new Coord(tileX + 50, tileY + 44), BaseBuilding.State.Ready).ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Tomato));
            // Sixteen villagers for the garden cluster.
            for (int i = 0; i < 16; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3));
            }
            
            //Pig center
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Ranch), new Coord(tileX + 47, tileY + 41), BaseBuilding.State.Ready);
            // A ranch with three pig pens, a butcher, and a smokehouse with two drying racks.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.AnimalPen), new Coord(tileX + 48, tileY + 42), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Pig));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.AnimalPen), new Coord(tileX + 48, tileY + 41), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Pig));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.AnimalPen), new Coord(tileX + 49, tileY + 42), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Pig));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Butcher), new Coord(tileX + 46, tileY + 43), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Smokehouse), new Coord(tileX + 44, tileY + 41), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.DryingRack), new Coord(tileX + 44, tileY + 40), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.DryingRack), new Coord(tileX + 45, tileY + 41), BaseBuilding.State.Ready);
            for (int i = 0; i < 12; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            // Empty ham granary. The 8 pigs below lie loose at layout (43, 40).
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary), new Coord(tileX + 43, tileY + 41), BaseBuilding.State.Ready).ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Ham));
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Pig), new Coord(tileX + 43, tileY + 40));
            }
            
            
            //Paper
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PulpMill), new Coord(tileX + 33, tileY + 28), BaseBuilding.State.Ready);
            // Paper and books: a pulp mill with two vats, a paper mill with two rollers, a well, a
            // farm with three hemp fields, a bookbinder, a scribe and a library.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PulpVat), new Coord(tileX + 32, tileY + 27), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PulpVat), new Coord(tileX + 33, tileY + 27), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PaperMill), new Coord(tileX + 35, tileY + 30), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PaperRoller), new Coord(tileX + 36, tileY + 31), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PaperRoller), new Coord(tileX + 36, tileY + 30), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Well), new Coord(tileX + 33, tileY + 26), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Farm), new Coord(tileX + 35, tileY + 28), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 35, tileY + 27), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 36, tileY + 28), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 36, tileY + 27), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Bookbinder), new Coord(tileX + 37, tileY + 29), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Scribe), new Coord(tileX + 39, tileY + 31), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Library), new Coord(tileX + 38, tileY + 32), BaseBuilding.State.Ready);
            // Twelve villagers for the paper cluster.
            for (int i = 0; i < 12; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            //clay and brick
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Quarry), new Coord(tileX + 31, tileY + 35), BaseBuilding.State.Ready);
            // Two quarries, two clay pits, two sand pits, a brickyard with a grout mixer and two
            // moulders, and brickworks with two kilns.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Quarry), new Coord(tileX + 32, tileY + 37), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.ClayPit), new Coord(tileX + 30, tileY + 35), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.ClayPit), new Coord(tileX + 30, tileY + 34), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.SandPit), new Coord(tileX + 31, tileY + 37), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.SandPit), new Coord(tileX + 32, tileY + 38), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Brickyard), new Coord(tileX + 35, tileY + 38), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GroutMixer), new Coord(tileX + 35, tileY + 39), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.BrickMoulder), new Coord(tileX + 36, tileY + 39), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.BrickMoulder), new Coord(tileX + 34, tileY + 38), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Brickworks), new Coord(tileX + 35, tileY + 37), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.BrickKiln), new Coord(tileX + 36, tileY + 37), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.BrickKiln), new Coord(tileX + 37, tileY + 37), BaseBuilding.State.Ready);
            // Sixteen villagers for the brick cluster.
            for (int i = 0; i < 16; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            // Brick warehouse, filled like the tool warehouse: 10 bricks created at layout (39,
            // 39) and stocked to the warehouse. Then 8 loose sand and 8 loose clay follow.
            var brickWarehouse = world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Warehouse), new Coord(tileX + 39, tileY + 40), BaseBuilding.State.Ready);
            brickWarehouse.ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Brick));
            for (int i = 0; i < 10; i++)
            {
                var entity = world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Brick), new Coord(tileX + 39, tileY + 39));
                entity.StockedToBuildingAsStorage(brickWarehouse, brickWarehouse.Coord);
                brickWarehouse.StockStorageItem(entity);
            }
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Sand), new Coord(tileX + 34, tileY + 37));
            }
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Clay), new Coord(tileX + 34, tileY + 38));
            }
            
            
            //Brewery
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Farm), new Coord(tileX + 43, tileY + 49), BaseBuilding.State.Ready);
            // A farm with three barley fields, a well, and a brewery whose two vats are set to
            // beer and mead.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 44, tileY + 51), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Barley));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 44, tileY + 50), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Barley));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 45, tileY + 51), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Barley));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Well), new Coord(tileX + 42, tileY + 47), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Brewery), new Coord(tileX + 44, tileY + 48), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.BrewingVat), new Coord(tileX + 45, tileY + 49), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Beer));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.BrewingVat), new Coord(tileX + 46, tileY + 50), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Mead));
            // Loose brewery inputs: 8 barley, 8 honey and 12 water, each pile at its own
            // coordinate and none stocked.
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Barley), new Coord(tileX + 45, tileY + 48));
            }
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Honey), new Coord(tileX + 44, tileY + 47));
            }
            for (int i = 0; i < 12; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Water), new Coord(tileX + 45, tileY + 47));
            }
            
            
            
            //Tavern
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Tavern), new Coord(tileX + 43, tileY + 46), BaseBuilding.State.Ready);
            // Ten villagers follow the single tavern.
            for (int i = 0; i < 10; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            //Weapons and Armory
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Smith), new Coord(tileX + 34, tileY + 34), BaseBuilding.State.Ready);
            // A second smith with two forges set to swords, a farm with two hemp fields, and an
            // armory set to store swords.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Forge), new Coord(tileX + 34, tileY + 33), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Sword));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Forge), new Coord(tileX + 33, tileY + 33), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Sword));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Farm), new Coord(tileX + 31, tileY + 31), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 31, tileY + 30), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 32, tileY + 31), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Armory), new Coord(tileX + 32, tileY + 29), BaseBuilding.State.Ready).ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Sword));
            for (int i = 0; i < 12; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            //Herbalist stuff
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Gardener), new Coord(tileX + 38, tileY + 48), BaseBuilding.State.Ready);
            // A gardener with three herb plots, a herbalist and a healer, followed by twelve
            // villagers.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 36, tileY + 47), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Herb));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 37, tileY + 47), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Herb));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 37, tileY + 48), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Herb));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Herbalist), new Coord(tileX + 36, tileY + 45), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Healer), new Coord(tileX + 38, tileY + 46), BaseBuilding.State.Ready);
            for (int i = 0; i < 12; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            //Florist stuff
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Beekeeper), new Coord(tileX + 50, tileY + 49), BaseBuilding.State.Ready);
            // A beekeeper with two hives and a honey press, a florist, and a second gardener with
            // three plots set to seedlings.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Beehive), new Coord(tileX + 50, tileY + 51), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Beehive), new Coord(tileX + 52, tileY + 51), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.HoneyPress), new Coord(tileX + 49, tileY + 49), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Florist), new Coord(tileX + 51, tileY + 52), BaseBuilding.State.Ready);
            
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Gardener), new Coord(tileX + 54, tileY + 54), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 53, tileY + 55), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Seedling));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 54, tileY + 55), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Seedling));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GardenPlot), new Coord(tileX + 53, tileY + 54), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Seedling));
            for (int i = 0; i < 12; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            //Glassblower Stuff
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Glassblower), new Coord(tileX + 34, tileY + 42), BaseBuilding.State.Ready);
            // A glassblower with two kilns, 6 loose sand and 6 loose coal, then 6 villagers.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GlassKiln), new Coord(tileX + 33, tileY + 43), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.GlassKiln), new Coord(tileX + 34, tileY + 44), BaseBuilding.State.Ready);
            for (int i = 0; i < 6; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Sand), new Coord(tileX + 35, tileY + 43));
            }
            for (int i = 0; i < 6; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Coal), new Coord(tileX + 34, tileY + 43));
            }
            for (int i = 0; i < 6; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            
            //Barracks and Training Center
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Barracks), new Coord(tileX + 28, tileY + 32), BaseBuilding.State.Ready);
            // Barracks with two practice dummies and two practice targets, plus 6 loose swords and
            // 6 loose bows.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PracticeDummy), new Coord(tileX + 26, tileY + 32), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PracticeDummy), new Coord(tileX + 27, tileY + 33), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PracticeTarget), new Coord(tileX + 26, tileY + 30), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.PracticeTarget), new Coord(tileX + 27, tileY + 30), BaseBuilding.State.Ready);
            for (int i = 0; i < 6; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Sword), new Coord(tileX + 29, tileY + 31));
            }
            for (int i = 0; i < 6; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Bow), new Coord(tileX + 29, tileY + 30));
            }
            
            //Marine
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Dockmaster), new Coord(tileX + 43, tileY + 34), BaseBuilding.State.Ready);
            // A dockmaster with three piers in a row; no units or items are added for it.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Pier), new Coord(tileX + 44, tileY + 34), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Pier), new Coord(tileX + 45, tileY + 34), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Pier), new Coord(tileX + 46, tileY + 34), BaseBuilding.State.Ready);
            
            //Clothing
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CardingMill), new Coord(tileX + 56, tileY + 47), BaseBuilding.State.Ready);
            // A carding mill, carding machine and spinning mule; a textile mill with two looms; a
            // tailor with two sewing desks; 12 loose hemp; a farm with six hemp fields; then 24
            // villagers.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CardingMachine), new Coord(tileX + 56, tileY + 46), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.SpinningMule), new Coord(tileX + 57, tileY + 47), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.TextileMill), new Coord(tileX + 53, tileY + 44), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Loom), new Coord(tileX + 53, tileY + 43), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Loom), new Coord(tileX + 54, tileY + 44), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Tailor), new Coord(tileX + 50, tileY + 41), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.SewingDesk), new Coord(tileX + 51, tileY + 41), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.SewingDesk), new Coord(tileX + 50, tileY + 40), BaseBuilding.State.Ready);
            for (int i = 0; i < 12; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp), new Coord(tileX + 53, tileY + 42));
            }
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Farm), new Coord(tileX + 53, tileY + 41), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 54, tileY + 42), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 55, tileY + 43), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 54, tileY + 41), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 55, tileY + 42), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 56, tileY + 43), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.CropField), new Coord(tileX + 56, tileY + 44), BaseBuilding.State.Ready).ChangeProductionItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Hemp));
            
            for (int i = 0; i < 24; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 41, tileY + 40).RandomShift(3f));
            }
            
            //Full House
            var clothingWarehouse = world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Warehouse), new Coord(tileX + 51, tileY + 43), BaseBuilding.State.Ready);
            clothingWarehouse.ChangeStorageItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Clothing));
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.House), new Coord(tileX + 50, tileY + 39), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.House), new Coord(tileX + 50, tileY + 38), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.House), new Coord(tileX + 51, tileY + 39), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.House), new Coord(tileX + 51, tileY + 38), BaseBuilding.State.Ready);
            for (int i = 0; i < 12; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Clothing), new Coord(tileX + 38, tileY + 38));
            }
            
            //Market Square
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.MarketSquare), new Coord(tileX + 48, tileY + 37), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.MarketStall), new Coord(tileX + 48, tileY + 36), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.MarketStall), new Coord(tileX + 49, tileY + 36), BaseBuilding.State.Ready);
            
            // The monument is the only building in this method added in the Constructing state
            // rather than Ready.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Monument), new Coord(tileX + 38, tileY + 36), BaseBuilding.State.Constructing);

            // Twelve units are placed exactly at layout (39, 38), with no random shift, and each
            // is switched to a soldier carrying a sword.
            for (int i = 0; i < 12; i++)
            {
                world.Units.AddUnit(unitDefinitions.definitions[0], new Coord(tileX + 39, tileY + 38)).SwitchOccupation(UnitOccupation.Soldier, itemDefinitions.GetDefinition(ItemDefinition.Designation.Sword));
            }
            
            
            //Roads
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.StoneRoad), new Coord(tileX + 37, tileY + 36), BaseRoad.State.Ready);
            // All roads are added Ready. This stone road runs diagonally from layout (37, 36) to
            // (42, 41).
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.StoneRoad), new Coord(tileX + 38, tileY + 37), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.StoneRoad), new Coord(tileX + 39, tileY + 38), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.StoneRoad), new Coord(tileX + 40, tileY + 39), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.StoneRoad), new Coord(tileX + 41, tileY + 40), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.StoneRoad), new Coord(tileX + 42, tileY + 41), BaseRoad.State.Ready);
            
            // A dirt road from layout (33, 36) to (36, 36) ends beside the stone road's start. A
            // brick road runs from (37, 35) to (37, 33).
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 33, tileY + 36), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 34, tileY + 36), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 35, tileY + 36), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 36, tileY + 36), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.BrickRoad), new Coord(tileX + 37, tileY + 35), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.BrickRoad), new Coord(tileX + 37, tileY + 34), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.BrickRoad), new Coord(tileX + 37, tileY + 33), BaseRoad.State.Ready);
            
            
            // A dirt road from layout (41, 39) to (45, 40), and two brick tiles at (42, 42) and
            // (42, 43).
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 41, tileY + 39), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 42, tileY + 39), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 43, tileY + 39), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 44, tileY + 39), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.DirtRoad), new Coord(tileX + 45, tileY + 40), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.BrickRoad), new Coord(tileX + 42, tileY + 42), BaseRoad.State.Ready);
            world.Roads.AddRoad(roadDefinitions.GetDefinition(RoadDefinition.Designation.BrickRoad), new Coord(tileX + 42, tileY + 43), BaseRoad.State.Ready);
            
            #endregion
            
            
            #region Horde
            // Props on the crypt tile are removed first, so the crypt goes onto a cleared tile
            // even if generation put trees or flowers there.
            world.Props.ClearAllAt(new TileCoord(tileX + 46, tileY + 21));
            // The crypt prop is kept because the horde is built around it.
            var cryptProp = world.Props.AddProp(propDefinitions.GetDefinition(PropDefinition.Designation.Crypt), new Coord(tileX + 46, tileY + 21));
            var zombieDef = unitDefinitions.GetDefinition(UnitDefinition.Designation.Zombie);
            // Thirty zombies are placed around the crypt tile.
            for (int i = 0; i < 30; i++)
            {
                var tile = new TileCoord(tileX + 46, tileY + 21);
                // The TileCoord is turned into a Coord before offsetting; each zombie gets its
                // position from RandomlyOffset(0.5f, 4f).
                world.Units.AddUnit(zombieDef, tile.ToCoord().RandomlyOffset(0.5f, 4f));
            }
            // The horde is created only after its zombies and crypt exist, and is then handed to
            // the world.
            world.SetHorde(new Horde(world, cryptProp));
            #endregion

            
            #region Corpse buildings
            
            //Watchtower
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Watchtower), new Coord(tileX + 41, tileY + 51), BaseBuilding.State.Ready);
            // A watchtower with 8 loose zombie corpses and 8 loose logs nearby.
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.ZombieCorpse), new Coord(tileX + 40, tileY + 48));
            }
            
            for (int i = 0; i < 8; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.Log), new Coord(tileX + 41, tileY + 49));
            }

            
            //Mortuary and graveyards
            
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Mortuary), new Coord(tileX + 43, tileY + 52), BaseBuilding.State.Ready);
            // A mortuary with three graveyards and 20 loose villager corpses.
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Graveyard), new Coord(tileX + 43, tileY + 53), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Graveyard), new Coord(tileX + 44, tileY + 53), BaseBuilding.State.Ready);
            world.Buildings.AddBuilding(buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Graveyard), new Coord(tileX + 44, tileY + 54), BaseBuilding.State.Ready);
            // All 20 corpses are piled at one coordinate, layout (42, 51).
            for (int i = 0; i < 20; i++)
            {
                world.Items.AddItem(itemDefinitions.GetDefinition(ItemDefinition.Designation.VillagerCorpse), new Coord(tileX + 42, tileY + 51));
            }
            
            #endregion
            
            // Runs last, over every building in the world, including any added before Prebuild,
            // and enables each slot that is off. Slots already on are left alone, so a second run
            // changes nothing more.
            foreach (var building in world.Buildings.Entities)
            {
                // numberOfSlots comes from each building's definition, so every slot index from 0
                // to that count minus one is visited.
                for (int i = 0; i < building.BuildingDefinition.numberOfSlots; i++)
                {
                    if (building.IsSlotEnabled(i) == false)
                    {
                        building.EnableSlot(i);
                    }
                }
            }
        }
    }
}
