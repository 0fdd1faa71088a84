/*
 * Holds one grid pathfinding request and its outcome, moving it through the states Fresh, Queued,
 * Running, Retrieved and Failed as the queuer and searcher call its transition methods. The
 * searcher stores a result through SetResultingPath, which also records that searcher.
 * JustRetrieved can then shorten the path with the searcher's walkability checker before reporting
 * Success to the requester. JustFailed reports Failure only when no retries remain, JustHardFailed
 * never reports, and Cancelled always reports Failure. Every field and property is marked for
 * saving, so an in-flight request can be restored with its state and result.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using QuickSaver;
using UnityEngine;

namespace QuickAStar {
    [Saveable]
    public class PathRequest {
        /// <summary>
        /// Chooses what JustRetrieved does to the found path; only None and Shorten are handled.
        /// </summary>
        [Save] private PathCleanupOption _cleanup;
        [Save] private PathSearcher _pathSearcher;
        [Save] public int FromX { get; private set; }
        [Save] public int FromY { get; private set; }
        [Save] public int ToX { get; private set; }
        [Save] public int ToY { get; private set; }
        [Save] public int DistanceLimit { get; private set; }
        [Save] public PathRequestState State { get; private set; }
        /// <summary>
        /// Parallel coordinate arrays running from start to goal; only the first
        /// ResultingPathLength entries are meaningful.
        /// </summary>
        [Save] public int[] ResultingPathX { get; private set; }
        [Save] public int[] ResultingPathY { get; private set; }
        [Save] public int ResultingPathLength { get; private set; }
        /// <summary>
        /// Decremented through RetryUsed each time the queuer moves this request from its retry
        /// list back into the main queue. JustFailed reports failure once this is zero or below.
        /// </summary>
        [Save] public int RetriesRemaining { get; private set; }
        [Save] public PathingRequester Requester { get; private set; }
        /// <summary>
        /// Unrounded start and goal positions, stored as given; nothing in this class reads them.
        /// </summary>
        [Save] public float RawFromX { get; private set; }
        [Save] public float RawFromY { get; private set; }
        [Save] public float RawToX { get; private set; }
        [Save] public float RawToY { get; private set; }

        public PathRequest(int fromX, int fromY, int toX, int toY, PathingRequester requester,
            int distanceLimit, int retriesRemaining, PathCleanupOption cleanup,
            float rawFromX, float rawFromY, float rawToX, float rawToY) {
            FromX = fromX;
            FromY = fromY;
            ToX = toX;
            ToY = toY;
            DistanceLimit = distanceLimit;
            _cleanup = cleanup;
            Requester = requester;
            RetriesRemaining = retriesRemaining;
            RawFromX = rawFromX;
            RawFromY = rawFromY;
            RawToX = rawToX;
            RawToY = rawToY;
            State = PathRequestState.Fresh;
        }

        /// <summary>
        /// Parameterless constructor marked for loading. It sets nothing, so all state comes from
        /// the saved members.
        /// </summary>
        [LoadConstructor]
        private PathRequest() { }

        /// <summary>
        /// Must be called before JustRetrieved when shortening is enabled, because ShortenPath
        /// reads these arrays and the searcher's Checker.
        /// </summary>
        public void SetResultingPath(int length, int[] pathX, int[] pathY, PathSearcher searcher) {
            ResultingPathLength = length;
            ResultingPathX = pathX;
            ResultingPathY = pathY;
            _pathSearcher = searcher;
        }

        /// <summary>
        /// Unlike CleanMemory, this also zeroes ResultingPathLength; the searcher calls it when a
        /// new search begins.
        /// </summary>
        public void ClearResultingPath() {
            ResultingPathLength = 0;
            ResultingPathX = null;
            ResultingPathY = null;
        }

        public void Reset() {
            State = PathRequestState.Fresh;
            CleanMemory();
        }

        public void NowQueued() {
            State = PathRequestState.Queued;
        }

        public void NowRunning() {
            State = PathRequestState.Running;
        }

        /// <summary>
        /// Shortening happens before the callback, so the requester sees the final path. An
        /// unhandled cleanup value throws before the callback runs.
        /// </summary>
        public void JustRetrieved() {
            State = PathRequestState.Retrieved;
            CleanupPath();
            CompletionCallback(PathRequestResult.Success);
        }

        /// <summary>
        /// While retries remain the requester is not told anything, and the queuer decides whether
        /// to schedule a retry.
        /// </summary>
        public void JustFailed() {
            State = PathRequestState.Failed;
            CleanMemory();
            if (RetriesRemaining <= 0) {
                CompletionCallback(PathRequestResult.Failure);
            }
        }

        /// <summary>
        /// Used when a path was found but exceeded DistanceLimit. The request ends as Failed with
        /// no callback, and the queuer does not retry it.
        /// </summary>
        public void JustHardFailed() {
            State = PathRequestState.Failed;
            CleanMemory();
        }

        public void Cancelled() {
            State = PathRequestState.Failed;
            CleanMemory();
            CompletionCallback(PathRequestResult.Failure);
        }

        public void RetryUsed() {
            RetriesRemaining--;
        }

        private void CleanupPath() {
            switch (_cleanup) {
                case PathCleanupOption.None: break;
                case PathCleanupOption.Shorten:
                    ShortenPath();
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Greedy line-of-sight simplification. From anchor i, j moves forward while Shortens(i, j)
        /// holds. At the first j that fails, point j - 1 is kept and the scan resumes with j - 1 as
        /// the new anchor (i = j - 2, then i++). If the last index is reached with every check
        /// passing, i is set past the loop end. Example with 5 points: Shortens(0,2) true and
        /// Shortens(0,3) false keep point 2; then Shortens(2,4) true ends the scan, giving points
        /// 0, 2, 4.
        /// </summary>
        private void ShortenPath() {
            // Two points or fewer cannot be shortened.
            if (ResultingPathLength <= 2) return;

            List<int> x = new List<int>(ResultingPathLength);
            List<int> y = new List<int>(ResultingPathLength);

            x.Add(ResultingPathX[0]);
            y.Add(ResultingPathY[0]);
            for (int i = 0; i < ResultingPathLength - 2; i++) {
                for (int j = i + 2; j < ResultingPathLength; j++) {
                    if (!Shortens(i, j)) {
                        x.Add(ResultingPathX[j - 1]);
                        y.Add(ResultingPathY[j - 1]);
                        i = j - 2;
                        break;
                    }

                    if (j == ResultingPathLength - 1) i = j;
                }
            }

            // The goal is appended last. Kept points never go past index Length - 2, so the goal
            // is never duplicated.
            x.Add(ResultingPathX[ResultingPathLength - 1]);
            y.Add(ResultingPathY[ResultingPathLength - 1]);
            ResultingPathLength = x.Count;
            ResultingPathX = x.ToArray();
            ResultingPathY = y.ToArray();
        }

        /// <summary>
        /// Tests whether the path can go directly from index from to index to, skipping the points
        /// between.
        /// </summary>
        private bool Shortens(int from, int to) {
            int x1 = ResultingPathX[from];
            int y1 = ResultingPathY[from];
            int x2 = ResultingPathX[to];
            int y2 = ResultingPathY[to];

            int dx = x2 - x1;
            int dy = y2 - y1;

            // && binds tighter than ||, so this is two whole alternatives: horizontal with the
            // index span equal to |dx|, or vertical with the index span equal to |dy|.
            if (to - from == Mathf.Abs(dx) && y1 == y2 || to - from == Mathf.Abs(dy) && x1 == x2) return true; // Perfectly Straight

            if (to - from == Mathf.Abs(dx) && Mathf.Abs(dx) == Mathf.Abs(dy))
                return true; // Perfectly Diagonal

            // Two-step line algorithm, as best we can on a hex grid
            int detailSteps = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) + 1;
            // Example: dx 4 and dy 2 give detailSteps 5, so xStep is 0.8 and yStep is 0.4, and
            // samples fall at x offsets 0, 0.8, 1.6, 2.4 and 3.2.
            float xStep = (float) dx / detailSteps;
            float yStep = (float) dy / detailSteps;
            float currentX = x1;
            float currentY = y1;

            for (int i = 0; i < detailSteps; i++) {
                int x = Mathf.RoundToInt(currentX);
                int y = Mathf.RoundToInt(currentY);
                // Each sample is rounded to its nearest cell, and these flags record which side of
                // that cell the exact sample lies on. Every leaning side, and each diagonal
                // combination of them, must be walkable from the cell or the shortcut is rejected.
                bool wentLittleXBigger = currentX > x;
                bool wentLittleXSmaller = currentX < x;
                bool wentLittleYBigger = currentY > y;
                bool wentLittleYSmaller = currentY < y;

                if (wentLittleXBigger && !_pathSearcher.Checker.IsCoordWalkable(x, y, x + 1, y)) return false;
                if (wentLittleXSmaller && !_pathSearcher.Checker.IsCoordWalkable(x, y, x - 1, y)) return false;
                if (wentLittleYBigger && !_pathSearcher.Checker.IsCoordWalkable(x, y, x, y + 1)) return false;
                if (wentLittleYSmaller && !_pathSearcher.Checker.IsCoordWalkable(x, y, x, y - 1)) return false;
                if (wentLittleXBigger && wentLittleYSmaller && !_pathSearcher.Checker.IsCoordWalkable(x, y, x + 1, y - 1))
                    return false;
                if (wentLittleXBigger && wentLittleYBigger && !_pathSearcher.Checker.IsCoordWalkable(x, y, x + 1, y + 1))
                    return false;
                if (wentLittleXSmaller && wentLittleYSmaller && !_pathSearcher.Checker.IsCoordWalkable(x, y, x - 1, y - 1))
                    return false;
                if (wentLittleXSmaller && wentLittleYBigger && !_pathSearcher.Checker.IsCoordWalkable(x, y, x - 1, y + 1))
                    return false;

                currentX += xStep;
                currentY += yStep;
            }

            return true;
        }

        /// <summary>
        /// Always notifies Requester; the callers decide whether a notification is due.
        /// </summary>
        private void CompletionCallback(PathRequestResult state) {
            Requester.OnPathFinished(this, state);
        }

        private void CleanMemory() {
            ResultingPathX = null;
            ResultingPathY = null;
        }
    }
}
