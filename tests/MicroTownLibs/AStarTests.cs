/*
 * Runs the pathfinder on a 15 by 15 cell map in which every three cells in each direction form one
 * tile, and a step is refused when its destination tile is in the checker's blocked set. Each test
 * adds blocked tiles and queues a request through a PathSearchQueuer: Prepare, then
 * AddFindPathToQueue, then ManagedUpdate. It then reads what the shared Requester recorded. The
 * cases cover a straight path, a detour, Shorten cleanup, a request whose start is its end,
 * failure, a timed retry and cancellation.
 */
using System.Collections.Generic;
using QuickAStar;
using Xunit;

namespace Tests.MicroTownLibs {
    /// <summary>
    /// The retry test advances game time through Frames.Run, so this class joins the collection
    /// that keeps engine-driving tests apart.
    /// </summary>
    [Collection("Engine")]
    public class AStarTests {
        // Like the game's WorldPathingChecker: three pathing cells per tile, and a step is
        // walkable when the tile it lands in is not blocked.
        private class TileChecker : PathingChecker {
            /// <summary>
            /// Keys are tile coordinates, meaning cell divided by three, so the map's cells 0 to 14
            /// fall in tiles 0 to 4.
            /// </summary>
            public readonly HashSet<(int, int)> blockedTiles = new HashSet<(int, int)>();
            public override void SessionStarted(int fromX, int fromY, int toX, int toY, PathRequest request) { }
            public override int MapWidth() => 15;
            public override int MapLength() => 15;
            /// <summary>
            /// Only the destination cell is checked, by integer division: cells 6, 7 and 8 all land
            /// in tile 2. A step out of a blocked tile is therefore still allowed.
            /// </summary>
            public override bool IsCoordWalkable(int fromX, int fromY, int toX, int toY) => !blockedTiles.Contains((toX / 3, toY / 3));
            /// <summary>
            /// No step reports a cost reduction, so every step costs the same and route length
            /// comes down to the number of steps.
            /// </summary>
            public override bool IsCoordWalkable(int fromX, int fromY, int toX, int toY, out PathSearcher.CostReduction costReduction) {
                costReduction = PathSearcher.CostReduction.None;
                return IsCoordWalkable(fromX, fromY, toX, toY);
            }
        }

        private class Requester : PathingRequester {
            /// <summary>
            /// Results are appended in callback order, which lets a test with two requests read the
            /// second one at index 1.
            /// </summary>
            public readonly List<(PathRequest, PathRequestResult)> results = new List<(PathRequest, PathRequestResult)>();
            public override void OnPathFinished(PathRequest request, PathRequestResult result) => results.Add((request, result));
        }

        /// <summary>
        /// xUnit builds a new test-class instance for each test, so blocked tiles and results start
        /// empty every time.
        /// </summary>
        private readonly TileChecker _checker = new TileChecker();
        private readonly Requester _requester = new Requester();

        // Tile (0, 2) to tile (4, 2), queued and run the way WorldWithNavigation does it.
        private PathSearchQueuer Search(int retries) {
            var queuer = new PathSearchQueuer(_checker);
            queuer.Prepare();
            // Cell (0, 6) is in tile (0, 2) and cell (12, 6) is in tile (4, 2). 15 * 15 is the
            // map's cell count, the same value later tests write as 225.
            queuer.AddFindPathToQueue(0, 6, 12, 6, retries, _requester, 15 * 15, PathCleanupOption.None, 0, 6, 12, 6, false);
            // The tests read results right after this single update, so one update must both run
            // the search and deliver the callback.
            queuer.ManagedUpdate();
            return queuer;
        }

        [Fact]
        public void Search_FindsTheStraightPath() {
            Search(0);

            var (request, result) = Assert.Single(_requester.results);
            Assert.Equal(PathRequestResult.Success, result);
            // The expected points step three cells, one tile, at a time: five points and four
            // steps.
            Assert.Equal(new[] { 0, 3, 6, 9, 12 }, request.ResultingPathX);
            Assert.Equal(new[] { 6, 6, 6, 6, 6 }, request.ResultingPathY);
        }

        [Fact]
        public void Search_GoesAroundABlockedTile_ByAShortestDetour() {
            // Tile (2, 2) covers cells 6 to 8 on both axes, so it contains the straight path's
            // middle point (6, 6).
            _checker.blockedTiles.Add((2, 2));
            Search(0);

            var (request, result) = Assert.Single(_requester.results);
            Assert.Equal(PathRequestResult.Success, result);
            // Five steps of equal cost are the fewest around the tile.
            Assert.Equal(6, request.ResultingPathLength);
            // Whatever detour is taken, the first and last points must still be the requested
            // start and end.
            Assert.Equal((0, 6), (request.ResultingPathX[0], request.ResultingPathY[0]));
            Assert.Equal((12, 6), (request.ResultingPathX[5], request.ResultingPathY[5]));
            // Dividing each point by three gives its tile, and none of them may be the blocked
            // one.
            for (var i = 0; i < 6; i++) {
                Assert.NotEqual((2, 2), (request.ResultingPathX[i] / 3, request.ResultingPathY[i] / 3));
            }
        }

        // The ends share a row, but the row between them crosses a blocked tile.
        [Fact]
        public void Shorten_KeepsThePointAroundABlockedTileBetweenEndsOfOneRow() {
            // The given path bends through (6, 9), which is in tile (2, 3), just below the blocked
            // tile. Cutting straight from (0, 6) to (12, 6) would cross (6, 6), which is inside
            // tile (2, 2).
            _checker.blockedTiles.Add((2, 2));
            var searcher = new PathSearcher();
            // The searcher is given the checker and the map size so that shortening can test
            // whether each cut is walkable.
            searcher.Initialize(_checker, 15, 15);
            var request = new PathRequest(0, 6, 12, 6, _requester, 225, 0, PathCleanupOption.Shorten, 0, 6, 12, 6);
            request.SetResultingPath(3, new[] { 0, 6, 12 }, new[] { 6, 9, 6 }, searcher);

            // The assertion that follows expects the middle Y of 9 to survive this call.
            request.JustRetrieved();

            Assert.Equal(new[] { 6, 9, 6 }, request.ResultingPathY);
        }

        // A request that starts where it ends leaves no mark on the cells of the next search.
        [Fact]
        public void Search_AfterARequestThatStartsAtItsEnd_PassesThroughThatCell() {
            var queuer = new PathSearchQueuer(_checker);
            queuer.Prepare();
            // This request starts and ends at (6, 6), the middle point of the next request's
            // straight path.
            queuer.AddFindPathToQueue(6, 6, 6, 6, 0, _requester, 225, PathCleanupOption.None, 6, 6, 6, 6, false);
            queuer.AddFindPathToQueue(0, 6, 12, 6, 0, _requester, 225, PathCleanupOption.None, 0, 6, 12, 6, false);
            // Two updates, one for each queued request.
            queuer.ManagedUpdate();
            queuer.ManagedUpdate();

            Assert.Equal(2, _requester.results.Count);
            // The second search must come out as the same straight line it gives when nothing ran
            // before it.
            Assert.Equal(new[] { 0, 3, 6, 9, 12 }, _requester.results[1].Item1.ResultingPathX);
        }

        [Fact]
        public void Search_ThroughAWall_ReportsFailure_AndNoLongerAwaits() {
            // Tile column 2 is blocked in every row 0 to 4, the full height of the map, so no
            // route joins column 0 to column 4.
            for (var y = 0; y < 5; y++) _checker.blockedTiles.Add((2, y));
            var queuer = Search(0);

            var (request, result) = Assert.Single(_requester.results);
            Assert.Equal(PathRequestResult.Failure, result);
            Assert.Equal(PathRequestState.Failed, request.State);
            // Once the failure is reported, the requester is no longer tracked as waiting.
            Assert.False(queuer.IsAwaitingPath(_requester));
        }

        // With a retry left a failure is held back: the request waits a second of game time and
        // is searched again.
        [Fact]
        public void Search_WithARetryLeft_IsSearchedAgainAfterASecond() {
            for (var y = 0; y < 5; y++) _checker.blockedTiles.Add((2, y));
            var queuer = Search(1);
            // Clearing the wall before any retry runs means the second attempt can succeed.
            _checker.blockedTiles.Clear();
            // Three frames of 0.25 s add up to 0.75 s, which is short of the wait, so nothing is
            // reported yet.
            Frames.Run(0.25f, 3, queuer.ManagedUpdate);
            Assert.Empty(_requester.results);
            Assert.True(queuer.IsAwaitingPath(_requester));

            // The fourth frame brings the total to 1.0 s, which triggers the retry.
            Frames.Run(0.25f, 1, queuer.ManagedUpdate);

            var (request, result) = Assert.Single(_requester.results);
            Assert.Equal(PathRequestResult.Success, result);
            // The single retry has been used up: 1 became 0.
            Assert.Equal(0, request.RetriesRemaining);
        }

        [Fact]
        public void CancelPath_ReportsFailure_AndDropsTheQueuedRequest() {
            var queuer = new PathSearchQueuer(_checker);
            queuer.Prepare();
            queuer.AddFindPathToQueue(0, 6, 12, 6, 0, _requester, 225, PathCleanupOption.None, 0, 6, 12, 6, false);
            // The request is cancelled before any update has had a chance to run it.
            queuer.CancelPath(_requester);
            // The update still delivers exactly one result, the failure from cancelling, and never
            // searches.
            queuer.ManagedUpdate();

            var (_, result) = Assert.Single(_requester.results);
            Assert.Equal(PathRequestResult.Failure, result);
            Assert.False(queuer.IsAwaitingPath(_requester));
        }
    }
}
