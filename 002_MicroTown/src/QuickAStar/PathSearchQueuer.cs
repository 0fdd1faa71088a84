/*
 * Schedules path requests for a single PathSearcher under a per-frame work budget. Requests wait
 * in a first-in, first-out list. Each Run first counts down retry timers and moves expired retries
 * to the back of that list. It then feeds requests to the searcher one at a time until the budget
 * runs out or the list empties. A search that hits the budget stays as the searcher's current
 * request and is resumed on the next run. Prepare must be called before any run so the searcher's
 * arrays are sized from the checker's map dimensions.
 */
using System.Collections.Generic;
using QuickSaver;
using UnityEngine;

namespace QuickAStar {
    [Saveable]
    public class PathSearchQueuer {
        /// <summary>
        /// A failed request waiting out its delay before it re-enters the main queue.
        /// </summary>
        [Saveable]
        private class RequestRetry {
            [Save] public PathRequest request;
            [Save] public float retryTimer;

            public RequestRetry(PathRequest request, float retryTime) {
                this.request = request;
                retryTimer = retryTime;
            }

            [LoadConstructor]
            private RequestRetry() { }
        }

        [Save] private PathSearcher _searcher;
        [Save] private List<PathRequest> _queue;
        [Save] private List<RequestRetry> _retryQueue;
        [Save] private PathingChecker _checker;

        public PathSearchQueuer(PathingChecker checker) {
            _checker = checker;
            _searcher = new PathSearcher();
            _queue = new List<PathRequest>();
            _retryQueue = new List<RequestRetry>();
        }

        [LoadConstructor]
        private PathSearchQueuer() { }

        public void Prepare() {
            InitializeCurrentGraph();
        }

        public void Dismantle() {
            Reset();
        }

        public void ManagedUpdate() {
            // Node-expansion budget shared with the searcher. It is reset only here, so searches
            // started through immediateSearch use whatever remains from this frame.
            _searcher.allowedNodesLeftThisFrame = 5000;
            Run();
        }

        public void AddFindPathToQueue(int fromX, int fromY, int toX, int toY, int retries,
            PathingRequester requester, int distanceLimit, PathCleanupOption cleanup,
            float rawFromX, float rawFromY, float rawToX, float rawToY,
            bool immediateSearch) {
            PathRequest req = new PathRequest(fromX, fromY, toX, toY, requester, distanceLimit, retries, cleanup,
                rawFromX, rawFromY, rawToX, rawToY);

            AddRequestToQueue(req, requester, immediateSearch);
        }

        public void CancelPath(PathingRequester requester) {
            // Matches are collected first because CancelPath(request) removes items from both
            // lists, which would shift indexes during these loops.
            List<PathRequest> pathsToCancel = new List<PathRequest>();
            for (int i = 0; i < _queue.Count; i++) {
                if (_queue[i].Requester == requester)
                    pathsToCancel.Add(_queue[i]);
            }

            for (int i = 0; i < _retryQueue.Count; i++) {
                if (_retryQueue[i].request.Requester == requester)
                    pathsToCancel.Add(_retryQueue[i].request);
            }


            for (int i = 0; i < pathsToCancel.Count; i++) {
                CancelPath(pathsToCancel[i]);
            }


            // The running request has already been taken out of _queue, so it is checked
            // separately.
            if (_searcher.CurrentRequest != null && _searcher.CurrentRequest.Requester == requester)
                _searcher.Cancel();
        }

        public bool IsAwaitingPath(PathingRequester requester) {
            if (_searcher.CurrentRequest != null && _searcher.CurrentRequest.Requester == requester)
                return true;
            for (int i = 0; i < _queue.Count; i++) {
                if (_queue[i].Requester == requester)
                    return true;
            }

            for (int i = 0; i < _retryQueue.Count; i++) {
                if (_retryQueue[i].request.Requester == requester)
                    return true;
            }

            return false;
        }

        private void InitializeCurrentGraph() {
            _searcher.Initialize(_checker, _checker.MapWidth(), _checker.MapLength());
        }

        private void AddRequestToQueue(PathRequest request, PathingRequester requester, bool immediateSearch) {
            _queue.Add(request);
            request.NowQueued();
            // An immediate search also advances the retry timers by another Time.deltaTime within
            // the same frame.
            if (immediateSearch) Run();
        }

        /// <summary>
        /// Removes the request from whichever list holds it, then reports Failure to its requester
        /// through Cancelled.
        /// </summary>
        private void CancelPath(PathRequest request) {
            if (request == null) return;
            _queue.Remove(request);
            for (int i = 0; i < _retryQueue.Count; i++) {
                if (_retryQueue[i].request == request) {
                    _retryQueue.RemoveAt(i);
                    break;
                }
            }

            request.Cancelled();
        }

        private void Run() {
            // With a 1 second timer and 0.016 s frames, an entry moves after 63 runs. The i--
            // compensates for RemoveAt shifting the next entry into slot i.
            for (int i = 0; i < _retryQueue.Count; i++) {
                _retryQueue[i].retryTimer -= Time.deltaTime;
                if (!(_retryQueue[i].retryTimer <= 0)) continue;
                _queue.Add(_retryQueue[i].request);
                _retryQueue[i].request.RetryUsed();
                _retryQueue[i].request.NowQueued();
                _retryQueue.RemoveAt(i);
                i--;
            }

            // Timers still advance when the budget is spent, but no search work is done.
            if (_searcher.allowedNodesLeftThisFrame <= 0) return;
            while (true) {
                PathResult? result;
                if (_searcher.CurrentRequest == null) {
                    if (_queue.Count <= 0) break;
                    PathRequest request = _queue[0];
                    _queue.RemoveAt(0);
                    result = _searcher.StartFindPath(request);
                } else
                    result = _searcher.ContinueFindPath();

                // Found and DistanceLimit both finish the request, so the loop moves on to the
                // next one.
                if (result == PathResult.Found) continue;
                if (result == PathResult.DistanceLimit) continue;
                // The searcher keeps CurrentRequest, so ContinueFindPath picks the search up on
                // the next run.
                if (result == PathResult.FrameNodeLimit) break;
                if (result != PathResult.NotFound) break;
                // With no retries left, JustFailed has already reported Failure, so nothing more
                // is done.
                if (_searcher.LastRequest.RetriesRemaining <= 0) continue;
                // Retries wait one second; RetriesRemaining is decremented only when that timer
                // expires.
                _retryQueue.Add(new RequestRetry(_searcher.LastRequest, 1f));
                _searcher.LastRequest.NowQueued();
            }
        }

        /// <summary>
        /// Every pending request, whether running, queued or waiting to retry, is reported as
        /// failed before the lists are cleared.
        /// </summary>
        private void Reset() {
            _searcher.Cancel();
            for (int i = 0; i < _queue.Count; i++)
                _queue[i].Cancelled();
            _queue.Clear();

            for (int i = 0; i < _retryQueue.Count; i++)
                _retryQueue[i].request.Cancelled();
            _retryQueue.Clear();
        }
    }
}
