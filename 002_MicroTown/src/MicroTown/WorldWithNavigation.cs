/*
 * Adds pathfinding to the world: a WorldPathingChecker built on this world is handed to a
 * QuickAStar.PathSearchQueuer, which advances once per ManagedUpdate. The IsWalkable methods
 * answer tile, transition and vertex queries from tile definitions and the access layouts of
 * buildings in Tiles and Buildings. SearchPath queues a request for a unit after cancelling that
 * unit's earlier one.
 */
namespace MicroTown
{
    #region Usings

    using QuickSaver;
    using UnityEngine;

    #endregion

    /// <summary>
    /// World with a path queuer service added
    /// </summary>
    [Saveable]
    public abstract class WorldWithNavigation : WorldWithEntities
    {
        
        [Save]
        public QuickAStar.PathSearchQueuer PathSearcher { get; private set; }
        [Save]
        public WorldPathingChecker PathingChecker { get; private set; }
        
        protected WorldWithNavigation(int width, int length) : base(width, length)
        {
            // The cast requires the finished object to be a World. The checker is built first
            // because the queuer takes it.
            PathingChecker = new WorldPathingChecker((World) this);
            PathSearcher = new QuickAStar.PathSearchQueuer(PathingChecker);
            // Runs once here, before any update or search reaches the queuer; the load constructor
            // leaves both objects to the saver.
            PathSearcher.Prepare();
        }

        [LoadConstructor]
        protected WorldWithNavigation()
        {
            
        }

        public override void ManagedUpdate(float deltaTime)
        {
            base.ManagedUpdate(deltaTime);

            // Queued searches advance after the base update each frame.
            PathSearcher.ManagedUpdate();
        }

        /// <summary>
        /// A tile passes when its definition allows walking and it has no building. With canStomp
        /// true, a building whose access layout is FullyWalkable is also allowed; without canStomp,
        /// any building blocks it.
        /// </summary>
        public bool IsWalkableTile(int toX, int toY, bool canStomp)
        {
            // Walk through outer edges of map
            var toTile = Tiles.GetFirstAt(toX, toY);
            if (!toTile.TileDefinition.canWalk)
            {
                return false;
            }

            // Do not walk inside buildings
            var building = Buildings.GetFirstAt(new QuickCoord.TileCoord(toX, toY));
            if (building != null)
            {
                if (!canStomp)
                {
                    return false;
                }
                
                if (building.BuildingDefinition.accessLayout != BuildingDefinition.AccessLayout.FullyWalkable)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike IsWalkableTile, any building on the destination blocks the step, whatever its
        /// layout.
        /// </summary>
        public bool IsWalkableTileTransition(int fromX, int fromY, int toX, int toY)
        {
            // Walk through outer edges of map
            var toTile = Tiles.GetFirstAt(toX, toY);
            if (!toTile.TileDefinition.canWalk)
            {
                return false;
            }

            // Do not walk inside buildings
            if (Buildings.AnyAt(new QuickCoord.TileCoord(toX, toY)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Is walkable from center to upper corners
        /// </summary>
        public bool IsWalkableVertex(int toX, int toY)
        {
            // Walk through outer edges of map
            var toTile = Tiles.GetFirstAt(toX, toY);
            if (!toTile.TileDefinition.canWalk)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decided only by whether the building on the starting tile, if any, accepts
        /// accessDirection; an empty tile always passes.
        /// </summary>
        public bool IsWalkableStartTileTransition(int fromX,
                                                  int fromY,
                                                  int toX,
                                                  int toY,
                                                  WorldPathingChecker.TileAccessDirection accessDirection)
        {
            var fromBuilding = Buildings.GetFirstAt(new QuickCoord.TileCoord(fromX, fromY));
            if (!IsTileAccessibleFrom(fromBuilding, accessDirection))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule applied to the building on the destination tile.
        /// </summary>
        public bool IsWalkableEndTileTransition(int fromX,
                                                int fromY,
                                                int toX,
                                                int toY,
                                                WorldPathingChecker.TileAccessDirection accessDirection)
        {
            var toBuilding = Buildings.GetFirstAt(new QuickCoord.TileCoord(toX, toY));
            if (!IsTileAccessibleFrom(toBuilding, accessDirection))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty tile, or any layout other than the three front entrances, accepts every
        /// direction. FrontEntrance accepts Below, BelowLeft and BelowRight; FrontLeftEntrance only
        /// Below and BelowLeft; FrontRightEntrance only Below and BelowRight.
        /// </summary>
        private bool IsTileAccessibleFrom(Building building, WorldPathingChecker.TileAccessDirection accessDirection)
        {
            if (building == null)
            {
                return true;
            }

            if (building.BuildingDefinition.accessLayout == BuildingDefinition.AccessLayout.FrontEntrance
                && accessDirection != WorldPathingChecker.TileAccessDirection.Below
                && accessDirection != WorldPathingChecker.TileAccessDirection.BelowLeft
                && accessDirection != WorldPathingChecker.TileAccessDirection.BelowRight)
            {
                return false;
            }

            if (building.BuildingDefinition.accessLayout == BuildingDefinition.AccessLayout.FrontLeftEntrance
                && accessDirection != WorldPathingChecker.TileAccessDirection.Below
                && accessDirection != WorldPathingChecker.TileAccessDirection.BelowLeft)
            {
                return false;
            }

            if (building.BuildingDefinition.accessLayout == BuildingDefinition.AccessLayout.FrontRightEntrance
                && accessDirection != WorldPathingChecker.TileAccessDirection.Below
                && accessDirection != WorldPathingChecker.TileAccessDirection.BelowRight)
            {
                return false;
            }

            return true;
        }

        public bool IsWalkableEndVertex(int toX, int toY)
        {
            return true;
        }

        /// <summary>
        /// Cancelling first means each new search for a unit replaces its pending one. Both
        /// coordinate forms are multiplied by 3 for the queuer, e.g. a FullX of 4 becomes 12.
        /// </summary>
        public void SearchPath(PathingUnit unit, QuickCoord.Coord coord)
        {
            PathSearcher.CancelPath(unit.Requester);
            PathSearcher.AddFindPathToQueue(unit.Coord.FullX * 3,
                                            unit.Coord.FullY * 3,
                                            coord.FullX * 3,
                                            coord.FullY * 3,
                                            1,
                                            unit.Requester,
                                            Width * Length,
                                            QuickAStar.PathCleanupOption.None,
                                            unit.Coord.x * 3,
                                            unit.Coord.y * 3,
                                            coord.x * 3,
                                            coord.y * 3,
                                            false);
        }
    }

}
