/*
 * Answers walkability and road preference for the A* search on a grid three times finer than the
 * tile map. A grid point (x, y) belongs to tile (x / 3, y / 3), and points whose coordinates are
 * both multiples of 3 count as tile vertices. SessionStarted must run first for each search: it
 * caches the start and goal points and the requesting unit's pather logic, which IsCoordWalkable
 * and GetCostReduction read. Each step is classed as leaving the start, reaching a tile vertex,
 * reaching the goal or moving between finer points, and the matching world query decides it.
 */
using System;
using JetBrains.Annotations;
using QuickAStar;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class WorldPathingChecker : PathingChecker
    {
        public enum TileAccessDirection
        {
            Below,
            BelowRight,
            BelowLeft,
            Other
        }

        /// <summary>
        /// Only the owner is saved. The session fields are overwritten by each SessionStarted call.
        /// </summary>
        [Save]
        private World _owner;
        private int _fromX;
        private int _fromY;
        private int _toX;
        private int _toY;
        private UnitDefinition.PatherLogic _patherLogic;

        public WorldPathingChecker(World owner)
        {
            _owner = owner;
        }

        [LoadConstructor]
        private WorldPathingChecker()
        {
        }

        public override void SessionStarted(int fromX, int fromY, int toX, int toY, PathRequest request)
        {
            _toY = toY;
            _toX = toX;
            _fromY = fromY;
            _fromX = fromX;

            // The requester must be a PathingUnit.UnitPathingRequester, otherwise this cast
            // throws.
            _patherLogic = ((PathingUnit.UnitPathingRequester) request.Requester).Owner.UnitDefinition.patherLogic;
        }

        public override int MapWidth()
        {
            // Example: a world 40 tiles wide gives a pathing grid 120 points wide, with indices 0
            // to 119.
            return _owner.Width * 3;
        }

        public override int MapLength()
        {
            return _owner.Length * 3;
        }

        public override bool IsCoordWalkable(int fromX, int fromY, int toX, int toY)
        {
            return IsCoordWalkable(fromX, fromY, toX, toY, out _);
        }

        public override bool IsCoordWalkable(int fromX, int fromY, int toX, int toY,
            out PathSearcher.CostReduction costReduction)
        {
            // Determine if the coords passed are tile corners,
            // then we decide how to check transitions for walkability
            bool isStartVertex = fromX == _fromX && fromY == _fromY;
            bool isEndVertex = toX == _toX && toY == _toY;
            // Example: (6, 9) is a tile vertex of tile (2, 3), while (7, 9) maps to the same tile
            // but is not a vertex.
            bool isTileVertex = toX % 3 == 0 && toY % 3 == 0;

            if (isStartVertex)
            {
                // The first step out of the start must pass the start-tile test. The arguments to
                // GetTileAccessDirection are swapped here, so the direction is measured from the
                // next point back to the start.
                if (!_owner.IsWalkableStartTileTransition(fromX / 3, fromY / 3, toX / 3, toY / 3,
                    GetTileAccessDirection(toX, toY, fromX, fromY)))
                {
                    costReduction = PathSearcher.CostReduction.None;
                    return false;
                }
            }

            if (isTileVertex)
            {
                // Reaching the goal on a tile vertex uses the end-tile rule and, when walkable,
                // gets the road-based cost reduction.
                if (isEndVertex)
                {
                    if (_owner.IsWalkableEndTileTransition(fromX / 3, fromY / 3, toX / 3, toY / 3,
                        GetTileAccessDirection(fromX, fromY, toX, toY)))
                    {
                        costReduction = GetCostReduction(fromX / 3, fromY / 3, toX / 3, toY / 3);
                        return true;
                    }
                    else
                    {
                        costReduction = PathSearcher.CostReduction.None;
                        return false;
                    }
                }

                costReduction = GetCostReduction(fromX / 3, fromY / 3, toX / 3, toY / 3);
                if (_owner.IsWalkableTileTransition(fromX / 3, fromY / 3, toX / 3, toY / 3))
                {
                    costReduction = GetCostReduction(fromX / 3, fromY / 3, toX / 3, toY / 3);
                    return true;
                }
                else
                {
                    costReduction = PathSearcher.CostReduction.None;
                    return false;
                }
            }

            // Steps to points that are not tile vertices never get a cost reduction. Only the
            // vertex walkability of the target tile is checked.
            if (isEndVertex)
            {
                costReduction = PathSearcher.CostReduction.None;
                return _owner.IsWalkableEndVertex(toX / 3, toY / 3);
            }
            else
            {
                costReduction = PathSearcher.CostReduction.None;
                return _owner.IsWalkableVertex(toX / 3, toY / 3);
            }
        }

        [Pure]
        public PathSearcher.CostReduction GetCostReduction(int fromX, int fromY, int toX, int toY)
        {
            // Default units prefer steps along a connected road and IgnoreRoads units never do.
            // None, or any other value, throws.
            switch (_patherLogic)
            {
                case UnitDefinition.PatherLogic.Default:
                    if (GetConnectingRoad(fromX, fromY, toX, toY) == null)
                    {
                        return PathSearcher.CostReduction.None;
                    }

                    return PathSearcher.CostReduction.Preferred;
                case UnitDefinition.PatherLogic.IgnoreRoads:
                    return PathSearcher.CostReduction.None;;
                case UnitDefinition.PatherLogic.None:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        [Pure, CanBeNull]
        public Road GetConnectingRoad(int fromX, int fromY, int toX, int toY)
        {
            // Takes tile coordinates. The road must sit on the from tile, and staying on the same
            // tile returns it whatever its connections.
            Road road = _owner.Roads.GetFirstAt(fromX, fromY);
            if (road == null)
            {
                return null;
            }

            if (fromX == toX && fromY == toY)
            {
                return road;
            }

            if (!road.AnyConnected)
            {
                return null;
            }

            // The tile delta picks one of six directions, and the road must be connected that way.
            // Any direction outside these six cases throws.
            switch (DirectionUtils.GetDirection(toX - fromX, toY - fromY))
            {
                case Direction.UpRight:
                    if (!road.UpRightConnected)
                    {
                        return null;
                    }

                    break;
                case Direction.Right:
                    if (!road.RightConnected)
                    {
                        return null;
                    }

                    break;
                case Direction.DownRight:
                    if (!road.DownRightConnected)
                    {
                        return null;
                    }

                    break;
                case Direction.DownLeft:
                    if (!road.DownLeftConnected)
                    {
                        return null;
                    }

                    break;
                case Direction.Left:
                    if (!road.LeftConnected)
                    {
                        return null;
                    }

                    break;
                case Direction.UpLeft:
                    if (!road.UpLeftConnected)
                    {
                        return null;
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return road;
        }
        
        /// <summary>
        /// Compares grid offsets from the from point: (-1, +1) is Below, (0, +3) or (+1, +2) is
        /// BelowLeft, (-3, 0) or (-2, -1) is BelowRight, and anything else is Other. Example: from
        /// (6, 3) to (5, 4) gives Below.
        /// </summary>
        private TileAccessDirection GetTileAccessDirection(int fromX, int fromY, int toX, int toY)
        {
            if (toX == fromX - 1 && toY == fromY + 1)
            {
                return TileAccessDirection.Below;
            }

            if (toX == fromX && toY == fromY + 3 || toX == fromX + 1 && toY == fromY + 2)
            {
                return TileAccessDirection.BelowLeft;
            }

            if (toX == fromX - 3 && toY == fromY || toX == fromX - 2 && toY == fromY - 1)
            {
                return TileAccessDirection.BelowRight;
            }

            return TileAccessDirection.Other;
        }
    }
}
