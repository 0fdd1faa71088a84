using System;
using JetBrains.Annotations;
using QuickAStar;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Units that can use pathfinding.
    /// As derived class it should implement any logic of choosing in which tile should the pathing be computed.
    /// This class is also contains common pathfinding logic.
    /// </summary>
    [Saveable]
    public abstract class PathingUnit : LiveUnit
    {
        #region Requester

        /// <summary>Use as a field in any pather units. Calls back to its owner.</summary>
        [Saveable]
        public class UnitPathingRequester : PathingRequester
        {
            #region Asset

            /// <summary>
            /// Saved so that a loaded requester still routes path results back to the same unit.
            /// </summary>
            [Save] public PathingUnit Owner { get; private set; }

            #endregion

            #region Life cycle

            public UnitPathingRequester(PathingUnit owner)
            {
                Owner = owner;
            }

            /// <summary>
            /// Used only by the save system; Owner is filled in from the save afterwards.
            /// </summary>
            [LoadConstructor]
            private UnitPathingRequester() { } // save only

            #endregion

            #region Public methods 

            public override void OnPathFinished(PathRequest request, PathRequestResult result)
            {
                // Forwards to the owner's private handler, which expects the owner to be in the
                // waiting state.
                Owner.OnPathFinished(request, result);
            }

            #endregion
        }

        #endregion

        #region Pathing

        /// <summary>Use as a field in any pathing units.</summary>
        [Save] public UnitPathingRequester Requester { get; private set; }

        /// <summary>
        /// Holds all the pathfinding data.
        /// It uses private states, because this class is intended to manage request async.
        /// When path is computed OnPathFinished is called by the async request.
        /// </summary>
        [Saveable]
        private class FollowingPath : PathingState
        {
            [Save] public TileCoord coord;
            [Save] public PathTracker pathTracker;

            /// <summary>
            /// The coord is the target tile, not the unit's position; it is compared against later
            /// targets to avoid re-requesting the same path.
            /// </summary>
            public FollowingPath(TileCoord coord, PathRequest request)
            {
                this.coord = coord;
                pathTracker = new PathTracker(request);
            }

            [LoadConstructor]
            private FollowingPath() { } // for saving only
        }

        [Saveable]
        private class WaitingForPath : PathingState
        {
            [Save] public TileCoord coord;

            public WaitingForPath(TileCoord coord)
            {
                this.coord = coord;
            }

            [LoadConstructor]
            private WaitingForPath() { } // for saving only
        }

        [Saveable]
        private class NoPath : PathingState { }

        [Saveable]
        private abstract class PathingState { }

        #endregion

        /// <summary>
        /// Always one of NoPath, WaitingForPath or FollowingPath, never null after construction.
        /// </summary>
        [Save] private PathingState _pathingState;

        #region Life cycle

        protected PathingUnit([NotNull] World owner, [NotNull] UnitDefinition definition, Coord coord)
            : base(owner, definition, coord)
        {
            // Created once per unit so every path request made for this unit calls back here.
            Requester = new UnitPathingRequester(this);
            // Starts without a path so the first GoTo issues a search.
            _pathingState = new NoPath();
        }

        [LoadConstructor]
        protected PathingUnit() { } // for saving only

        #endregion

        #region Private methods

        /// <summary>
        /// Assumes the unit is still waiting; a success arriving in any other state makes the cast
        /// throw.
        /// </summary>
        private void OnPathFinished(PathRequest request, PathRequestResult result)
        {
            switch (result)
            {
                case PathRequestResult.Success:

                    // The stored target tile is carried over so a repeat GoTo to the same tile
                    // keeps following this path.
                    _pathingState = new FollowingPath(((WaitingForPath)_pathingState).coord, request);

                    break;
                case PathRequestResult.Failure:

                    _pathingState = new NoPath();

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Try go to given coord with path finding.
        /// If success returns true respecting centered flag.
        /// fail means no path found to the coord >> _pathingState == noPath
        /// </summary>
        protected bool GoTo(float deltaTime, Coord targetCoord, [CanBeNull] CommandWithPathfinding command)
        {
            // switch is not working because of null issue
            if (_pathingState is NoPath)
            {
                // Initiate the new pathfinding request:
                Owner.SearchPath(this, targetCoord);
                // Remembers only the tile of the target, so any target within the same tile reuses
                // the pending request.
                _pathingState = new WaitingForPath(targetCoord.ToTileCoord());
            }
            else if (_pathingState is WaitingForPath asWaitingForPath)
            {
                // if the WaitingForPath coord property equals to the target, nothing changes:
                if (asWaitingForPath.coord != targetCoord.ToTileCoord())
                {
                    // A different target tile abandons the pending request state and asks for a
                    // new path.
                    Owner.SearchPath(this, targetCoord);
                    _pathingState = new WaitingForPath(targetCoord.ToTileCoord());
                }
            }
            else if (_pathingState is FollowingPath asFollowingPath)
            {
                // if the FollowingPath coord property equals to the target, nothing changes:
                if (asFollowingPath.coord != targetCoord.ToTileCoord())
                {
                    // Changing target mid-route drops the current path and waits for a new one.
                    Owner.SearchPath(this, targetCoord);
                    _pathingState = new WaitingForPath(targetCoord.ToTileCoord());
                }
            }
            else
            {
                // Reached only if a new state subclass is added without a branch here.
                throw new ArgumentOutOfRangeException(nameof(_pathingState));
            }

            // While waiting for a path, or right after a new request, the unit does not move this
            // frame.
            if (_pathingState is FollowingPath following)
            {
                switch (following.pathTracker.CurrentState)
                {
                    case PathTracker.State.Following:
                        
                        // Notifies the command every frame the unit is on its way.
                        command?.Following();
                        
                        // path tracker's coord is center for the last step only
                        var (coord, centered) = following.pathTracker.LastStep
                            ? (coord: targetCoord, centered: targetCoord.NearCenter(0.2f)) // user set
                            : following.pathTracker.GetCoord(); // pathfinder set

                        // The tracker advances only once a waypoint is actually reached, so a
                        // short frame just moves partway.
                        var onTarget = MoveTo(deltaTime, coord, centered, null);
                        
                        if (onTarget) following.pathTracker.Advance();
                        
                        // Even reaching the final waypoint returns false; arrival is reported from
                        // the Arrived state on a later frame.
                        return false; // still following
                    case PathTracker.State.Arrived:
                        
                        command?.Following();
                        
                        // After the path ends the unit still walks to the exact target coord, with
                        // the same 0.2 centering rule as the last step.
                        var onPoint = MoveTo(deltaTime, targetCoord, targetCoord.NearCenter(0.2f), null);
                        
                        // Arrived is called every frame the unit stands on the point, not only the
                        // first.
                        if (onPoint) command?.Arrived();
                        
                        return onPoint;
                    case PathTracker.State.Stuck:
                        
                        // A stuck tracker is treated as a fatal error rather than a re-path.
                        throw new InvalidOperationException("Path following got stuck.");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Covers the waiting state: no movement until a path arrives.
            return false;
        }

        /// <summary>
        /// Try go to given coord without path finding.
        /// If success returns true.
        /// </summary>
        protected bool MoveTo(float deltaTime, Coord coord, bool centered, [CanBeNull] CommandWithPathfinding command)
        {
            // Turns toward the target even on frames where the move is clamped.
            Face(coord);
            
            if (command != null) command.Following();

            // Distance this frame is speed times time, e.g. walkSpeed 2 over 0.5 s gives 1 unit.
            var distance = Coord.DistanceTo(coord);
            var correspondingDistance = deltaTime * UnitDefinition.walkSpeed;

            // Only default pathers get the road bonus.
            if (UnitDefinition.patherLogic == UnitDefinition.PatherLogic.Default)
            {
                if (centered)
                {
                    // The road bonus applies only when heading for a tile center, since a road is
                    // looked up between the two points.
                    var roadConnecting = Owner.PathingChecker.GetConnectingRoad(Coord.FullX, Coord.FullY, coord.FullX, coord.FullY);

                    if (roadConnecting != null)
                    {
                        // E.g. speedModifier 1.5 turns a 1-unit step into 1.5 units.
                        correspondingDistance *= roadConnecting.RoadDefinition.speedModifier;
                    }
                }
            }
            
            // hit the target 
            if (distance <= correspondingDistance)
            {
                // Snaps onto the target so it is never overshot.
                Move(coord);
                return true;
            }
            
            // miss the target there isn't enough time in this step
            var direction = (coord - Coord).Normalized() * correspondingDistance;
            // Moves exactly the allowed distance toward the target and leaves the rest for later
            // frames.
            Move(Coord + direction);

            return false;
        }

        #endregion
    }
}
