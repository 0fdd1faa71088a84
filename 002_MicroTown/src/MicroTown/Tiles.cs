/*
 * Holds every tile of a world in a grid collection and tracks the bounding rectangle of all tiles
 * ever added. Tiles are added and removed through it, prepared once on the first update, and
 * queried by neighbourhood: orthogonal neighbours of a set of coords, a recursive eight-way area
 * of matching designations, and a private breadth-first filler that uses the bounds to size its
 * visited grid. RemoveTile takes the tile out of the collection before destroying it, so the
 * transition refresh run during destruction no longer finds that tile as a neighbour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class Tiles : GriddedEntityCollection<Tile>
    {
        /// <summary>
        /// Bounds only grow: AddTile widens them and RemoveTile leaves them as they are.
        /// </summary>
        [Save]
        public int MinX { get; private set; }

        [Save]
        public int MinY { get; private set; }

        [Save]
        public int MaxX { get; private set; }

        [Save]
        public int MaxY { get; private set; }

        [Save]
        private bool _updatedOnce;

        public Tiles(World owner)
            : base(owner)
        {
            // Starting at the opposite extremes makes the first AddTile set each bound to that
            // tile's coord.
            MinX = int.MaxValue;
            MaxX = int.MinValue;

            MinY = int.MaxValue;
            MaxY = int.MinValue;
        }

        [LoadConstructor]
        public Tiles()
        { }

        public virtual void ManagedUpdate(float deltaTime)
        {
            // Preparing only after all tiles exist lets each tile find its neighbours when
            // computing transitions; the flag is saved, so a loaded world does not run this again.
            if (!_updatedOnce)
            {
                foreach (var tile in Entities)
                    tile.Prepare();

                _updatedOnce = true;
            }
        }

        public void Recycle()
        {
            foreach (var tile in Entities)
                tile.Recycle();
        }

        [NotNull]
        public Tile AddTile([NotNull] TileDefinition definition, TileCoord coord)
        {
            Tile tile = new Tile(Owner, definition, coord);
            AddEntity(tile);

            // Example: tiles added at x = -2 and x = 3 give MinX -2 and MaxX 3.
            MinX = Mathf.Min(MinX, coord.x);
            MaxX = Mathf.Max(MaxX, coord.x);
            MinY = Mathf.Min(MinY, coord.y);
            MaxY = Mathf.Max(MaxY, coord.y);

            return tile;
        }

        public void RemoveTile([NotNull] Tile tile)
        {
            RemoveEntity(tile);
            tile.Destroy(false);
        }

        [NotNull, Pure, ItemNotNull]
        public List<Tile> GetTileAreaDesignated(TileCoord coord, params TileDefinition.Designation[] designations)
        {
            // The start tile is always collected, even when of another designation; a coord with no
            // tile gives an empty list.
            var tile = GetFirstAt(coord);
            var tiles = new List<Tile>();
            if (tile == null)
                return tiles;
            CollectAreaTilesByDesignation(tile, tiles, designations);

            return tiles;
        }

        [NotNull, Pure, ItemNotNull]
        public List<Tile> GetAdjacentTiles([NotNull] IEnumerable<TileCoord> coords)
        {
            var result = new List<Tile>();

            foreach (var newCoord in coords)
            {
                // Each coord contributes its neighbours at offsets (0,-1), (1,0), (0,1) and
                // (-1,0); Contains keeps each tile once, and a tile of the input coords is itself
                // returned if it neighbours another input coord.
                var tile = GetFirstAt(newCoord.Added(0, -1));
                if (tile != null && !result.Contains(tile))
                    result.Add(tile);

                tile = GetFirstAt(newCoord.Added(1, 0));
                if (tile != null && !result.Contains(tile))
                    result.Add(tile);

                tile = GetFirstAt(newCoord.Added(0, 1));
                if (tile != null && !result.Contains(tile))
                    result.Add(tile);

                tile = GetFirstAt(newCoord.Added(-1, 0));
                if (tile != null && !result.Contains(tile))
                    result.Add(tile);
            }

            return result;
        }

        private void CollectAreaTilesByDesignation(
            Tile sourceTile,
            List<Tile> collectedTiles,
            params TileDefinition.Designation[] designations)
        {
            // Adding the tile before recursing marks it as seen, which stops the walk from coming
            // back to it.
            collectedTiles.Add(sourceTile);

            // Visits all eight surrounding cells and recurses into each tile whose designation is
            // listed and which is not yet collected, so recursion depth can grow with the size of
            // the area and each Contains check is linear in the list.
            for (var i = sourceTile.TileCoord.x - 1; i <= sourceTile.TileCoord.x + 1; i++)
            {
                for (var j = sourceTile.TileCoord.y - 1; j <= sourceTile.TileCoord.y + 1; j++)
                {
                    // The centre itself is skipped.
                    if (i == sourceTile.TileCoord.x && j == sourceTile.TileCoord.y)
                        continue;

                    var newCoord = new TileCoord(i, j);
                    var tile = GetFirstAt(newCoord);
                    if (tile == null || !designations.Contains(tile.TileDefinition.designation) ||
                        collectedTiles.Contains(tile))
                        continue;

                    CollectAreaTilesByDesignation(tile, collectedTiles, designations);
                }
            }
        }

        /// <summary>
        /// Breadth-first fill over eight neighbours, limited to the tiles' bounding rectangle, that
        /// returns the filled tiles plus the border tiles touching them.
        /// </summary>
        private class FloodFiller
        {
            /// <summary>
            /// Bad means outside the bounds, already visited, no tile, or rejected by the potential
            /// check; Border passes the potential check but not the fillable one, so it is kept but
            /// not expanded; Fill passes both and is expanded in the next round.
            /// </summary>
            private enum Result
            {
                Bad,
                Border,
                Fill
            }

            private readonly Tiles _tiles;

            /// <summary>
            /// Indexed by coord minus MinX/MinY; with MinX -2 and MaxX 3 the grid is 6 wide, x = -2
            /// is column 0 and x = 3 is column 5.
            /// </summary>
            private bool[,] _visited;
            private int _width;
            private int _height;

            public FloodFiller(Tiles tiles)
            {
                _tiles = tiles;

                _width = tiles.MaxX - tiles.MinX + 1;
                _height = tiles.MaxY - tiles.MinY + 1;

                _visited = new bool[_width, _height];
            }

            [NotNull, ItemNotNull]
            public List<Tile> Fill(
                [NotNull] Tile startTile,
                [NotNull] Func<Tile, bool> potentialTileCheck,
                [NotNull] Func<Tile, bool> fillableTileCheck)
            {
                // Bounds may have grown since construction, so the visited grid is resized;
                // same-sized grids are cleared and reused.
                _width = _tiles.MaxX - _tiles.MinX + 1;
                _height = _tiles.MaxY - _tiles.MinY + 1;

                if (_width != _visited.GetLength(0) || _height != _visited.GetLength(1))
                    _visited = new bool[_width, _height];
                else
                    Array.Clear(_visited, 0, _visited.Length);

                var result = new List<Tile>();
                // The start tile joins the result and is marked visited without either check being
                // run on it.
                result.Add(startTile);

                var tilesToCheck = new List<Tile>();
                var nextTilesToCheck = new List<Tile>();

                tilesToCheck.Add(startTile);
                // The start tile must lie inside the current bounds, or this index is out of
                // range.
                _visited[startTile.TileCoord.x - _tiles.MinX, startTile.TileCoord.y - _tiles.MinY] = true;

                while (true)
                {
                    // Each round expands the current frontier: Fill tiles form the next frontier,
                    // and Fill and Border tiles both join the result, each at most once because
                    // visiting is marked on the first look.
                    foreach (var tileToCheck in tilesToCheck)
                    {
                        Tile tile;

                        var res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(1, 0), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);

                        res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(-1, 0), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);

                        res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(0, 1), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);

                        res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(0, -1), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);

                        res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(1, 1), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);

                        res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(1, -1), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);

                        res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(-1, 1), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);

                        res = TryMarkFloodFilled(tileToCheck, tileToCheck.TileCoord.Added(-1, -1), _tiles,
                            potentialTileCheck, fillableTileCheck, out tile);
                        if (res == Result.Fill)
                            nextTilesToCheck.Add(tile);
                        if (res == Result.Fill || res == Result.Border)
                            result.Add(tile);
                    }

                    tilesToCheck.Clear();

                    // An empty next frontier ends the fill.
                    if (nextTilesToCheck.Count == 0)
                        break;

                    (tilesToCheck, nextTilesToCheck) = (nextTilesToCheck, tilesToCheck);
                }

                return result;
            }

            private Result TryMarkFloodFilled(
                Tile sourceTile,
                TileCoord coord,
                Tiles map,
                Func<Tile, bool> potentialTileCheck,
                Func<Tile, bool> fillableTileCheck,
                out Tile tile)
            {
                // Converts the world coord to grid indices for the bounds and visited checks.
                var adjustedX = coord.x - _tiles.MinX;
                var adjustedY = coord.y - _tiles.MinY;

                if (adjustedX < 0 || adjustedY < 0 || adjustedX >= _width || adjustedY >= _height)
                {
                    tile = null;
                    return Result.Bad;
                }

                if (_visited[adjustedX, adjustedY])
                {
                    tile = null;
                    return Result.Bad;
                }

                // A coord with no tile stays unvisited; any later look at it finds no tile again.
                tile = map.GetFirstAt(new TileCoord(coord.x, coord.y));
                if (tile == null)
                    return Result.Bad;

                // Marked before the checks, so a tile that is rejected or kept as a border is
                // never tested twice.
                _visited[adjustedX, adjustedY] = true;

                if (!potentialTileCheck.Invoke(tile))
                    return Result.Bad;

                if (!fillableTileCheck.Invoke(tile))
                    return Result.Border;

                return Result.Fill;
            }
        }
    }
}
