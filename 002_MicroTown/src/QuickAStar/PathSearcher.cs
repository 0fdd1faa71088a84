/*
 * Runs an A* search over a width by length grid that can pause and resume across frames. Cells
 * whose coordinates are both multiples of three use one transition table, and all other cells use
 * another. A move's cost is reduced when the checker reports it as preferred. Per-cell arrays are
 * reused between searches: a cell counts as open or closed only when its stamp equals
 * _cellListIteration, so bumping that counter forgets the previous search without clearing memory.
 * The open list is a one-based binary min-heap on F cost, and each finished search moves
 * CurrentRequest into LastRequest and calls the request's matching state method.
 */
using System;
using QuickSaver;
using UnityEngine;

namespace QuickAStar {
    [Saveable]
    public class PathSearcher {
        /// <summary>
        /// Reported by the checker for each move; Preferred lowers that move's cost.
        /// </summary>
        public enum CostReduction {
            None,
            Preferred
        }

        // Costs here follow a divide by three rule, which makes the lines extra-straight.
        private const int centerToCenterCost = 100;
        private const int centerVertexCost = 100;
        private const int vertexToCenterCost = 100;
        private const int vertexToVertexCost = 100;
        /// <summary>
        /// Subtracted from a preferred move, turning a cost of 100 into 40.
        /// </summary>
        private const int preferredMovementCostReduction = 60;
        /// <summary>
        /// Moves from a cell whose x and y are both multiples of three: six three-unit moves and
        /// six shorter moves of one or two units.
        /// </summary>
        private static readonly (int x, int y, int cost)[] _centerTransitions = {
            (0, 3, centerToCenterCost), // Move up two
            (3, 3, centerToCenterCost), // Move diagonal right
            (3, 0, centerToCenterCost), // Move right two
            (0, -3, centerToCenterCost), // Move down two
            (-3, -3, centerToCenterCost), // Move diagonal left
            (-3, 0, centerToCenterCost), // Move left two
            (-1, 1, centerVertexCost), // Cautious one
            (1, 2, centerVertexCost), // Cautious one again
            (2, 1, centerVertexCost), // Middle finger diagonal
            (1, -1, centerVertexCost), // Cautious one
            (-1, -2, centerVertexCost), // Cautious one again
            (-2, -1, centerVertexCost), // Middle finger diagonal
        };

        /// <summary>
        /// Moves from any other cell; each of these six offsets also appears in the center table.
        /// </summary>
        private static readonly (int x, int y, int cost)[] _vertexTransitions = {
            (1, 2, vertexToCenterCost), // One up two
            (1, -1, vertexToCenterCost), // One down one (to the right)
            (-2, -1, vertexToCenterCost), // One down one (to the left)
            (-1, 1, vertexToCenterCost), // One up one (to the left)
            (2, 1, vertexToCenterCost), // One up one (to the right)
            (-1, -2, vertexToCenterCost), // One down two
        };

        /// <summary>
        /// The default of 1000 is replaced by width times length in Initialize.
        /// </summary>
        [Save] public int nodeLimitPerSearch = 1000;

        /// <summary>
        /// Expansions made by the current search so far, summed across frames and compared with
        /// nodeLimitPerSearch.
        /// </summary>
        [Save] public int nodesProcessedInCurrentSearch;

        /// <summary>
        /// Set by the queuer each frame and decremented per expansion; at zero the search pauses
        /// with FrameNodeLimit.
        /// </summary>
        [Save] public int allowedNodesLeftThisFrame;

        [Save] private int _width;
        [Save] private int _length;
        /// <summary>
        /// The cell being expanded, kept in fields so that a paused search resumes where it
        /// stopped.
        /// </summary>
        [Save] private int _currentX;
        [Save] private int _currentY;

        /// <summary>
        /// Heap of entry indexes into _openListCellX/Y, using slots 1 to _openListSize. Slot 0 is
        /// unused, hence the extra array element.
        /// </summary>
        [Save] private int[] _openListBinaryHeap;
        [Save] private int _openListSize;

        /// <summary>
        /// Next free entry index. Each cell is added at most once per search, so this stays within
        /// width times length.
        /// </summary>
        [Save] private int _cellsAddedToOpenList;
        [Save] private int[] _openListCellX;
        [Save] private int[] _openListCellY;
        /// <summary>
        /// Per-cell stamps, like _openList, indexed by x * _length + y; with _length 10, cell (3,
        /// 4) is index 34.
        /// </summary>
        [Save] private int[] _closedList;
        [Save] private int[] _openList;
        /// <summary>
        /// Starts at 1 so that the zero-filled stamp arrays read as untouched.
        /// </summary>
        [Save] private int _cellListIteration;
        /// <summary>
        /// Steps from the start; a reconstructed path holds S + 1 points.
        /// </summary>
        [Save] private int[] _openListCellS;
        [Save] private int[] _openListCellG;
        [Save] private int[] _openListCellF;
        [Save] private int[] _cellParentX;
        [Save] private int[] _cellParentY;
        /// <summary>
        /// Hex distance from start to goal, fixed for each search and used by EstimateDistance.
        /// </summary>
        [Save] private int _hexTargetDistance;

        [Save] public PathingChecker Checker { get; private set; }
        [Save] public PathRequest CurrentRequest { get; private set; }
        [Save] public PathRequest LastRequest { get; private set; }


        /// <summary>
        /// Must run before any search. All per-cell arrays are sized width times length, and any
        /// earlier search state is discarded.
        /// </summary>
        public void Initialize(PathingChecker givenChecker, int givenWidth, int givenLength) {
            Checker = givenChecker;
            _width = givenWidth;
            _length = givenLength;
            _openListBinaryHeap = new int[_width * _length + 1];
            _openListSize = 0;
            _cellsAddedToOpenList = 0;
            _openListCellX = new int[_width * _length];
            _openListCellY = new int[_width * _length];
            _openList = new int[_width * _length];
            _closedList = new int[_width * _length];
            _openListCellS = new int[_width * _length];
            _openListCellG = new int[_width * _length];
            _openListCellF = new int[_width * _length];
            _cellParentX = new int[_width * _length];
            _cellParentY = new int[_width * _length];
            _cellListIteration = 1;
            nodeLimitPerSearch = _width * _length;
            nodesProcessedInCurrentSearch = 0;
        }

        [OnLoaded]
        private void Initialize() { }

        /// <summary>
        /// Validates both endpoints before touching any array. An out-of-grid point goes through
        /// JustFailed and returns NotFound, so the queuer may retry it.
        /// </summary>
        public PathResult StartFindPath(PathRequest pathRequest) {
            LastRequest = null;
            CurrentRequest = pathRequest;
            if (CurrentRequest.FromX < 0 || CurrentRequest.FromY < 0 ||
                CurrentRequest.FromX >= _width || CurrentRequest.FromY >= _length) {
                LastRequest = CurrentRequest;
                CurrentRequest = null;
                LastRequest.JustFailed();
                return PathResult.NotFound;
            }

            if (CurrentRequest.ToX < 0 || CurrentRequest.ToY < 0 ||
                CurrentRequest.ToX >= _width || CurrentRequest.ToY >= _length) {
                LastRequest = CurrentRequest;
                CurrentRequest = null;
                LastRequest.JustFailed();
                return PathResult.NotFound;
            }

            CurrentRequest.NowRunning();
            nodesProcessedInCurrentSearch = 0;
            _openListSize = 0;
            _cellsAddedToOpenList = 0;
            // The start is marked closed and made the current cell directly instead of being
            // pushed on the heap.
            _closedList[CurrentRequest.FromX * _length + CurrentRequest.FromY] = _cellListIteration;
            CurrentRequest.ClearResultingPath();
            _currentX = CurrentRequest.FromX;
            _currentY = CurrentRequest.FromY;
            // The start is its own parent, which ends path reconstruction.
            _cellParentX[_currentX * _length + _currentY] = _currentX;
            _cellParentY[_currentX * _length + _currentY] = _currentY;
            _openListCellG[_currentX * _length + _currentY] = 0;
            _openListCellS[_currentX * _length + _currentY] = 0;

            int deltaX = CurrentRequest.ToX - CurrentRequest.FromX;
            int deltaY = CurrentRequest.ToY - CurrentRequest.FromY;
            // Example: from (0, 0) to (3, 6) gives dx 3, dy 6 and dx - dy -3, so the distance is
            // 6.
            _hexTargetDistance = Math.Max(Math.Abs(deltaX), Math.Max(Math.Abs(deltaY), Math.Abs(deltaX - deltaY)));
            return ContinueFindPath();
        }

        /// <summary>
        /// Called for a fresh search and for every resumption, and SessionStarted is notified each
        /// time.
        /// </summary>
        public PathResult ContinueFindPath() {
            Checker.SessionStarted(CurrentRequest.FromX, CurrentRequest.FromY, CurrentRequest.ToX, CurrentRequest.ToY,
                CurrentRequest);

            // Quickly out
            if (CurrentRequest.FromX == CurrentRequest.ToX && CurrentRequest.FromY == CurrentRequest.ToY) {
                // A start equal to the goal yields a one-point path; the counter bump keeps this
                // search's stamps out of the next search.
                allowedNodesLeftThisFrame--;
                _cellListIteration++;
                LastRequest = CurrentRequest;
                CurrentRequest = null;
                LastRequest.SetResultingPath(1, new[] {LastRequest.ToX}, new[] {LastRequest.ToY}, this);
                LastRequest.JustRetrieved();
                return PathResult.Found;
            }

            // Main Path Searching Loop
            while (_currentX != CurrentRequest.ToX || _currentY != CurrentRequest.ToY) {
                // Checked before the per-search cap, so a paused search keeps CurrentRequest and
                // returns before expanding anything.
                if (allowedNodesLeftThisFrame <= 0) return PathResult.FrameNodeLimit;
                // Hitting the cap is treated as not found, so the request can still be retried.
                if (nodesProcessedInCurrentSearch >= nodeLimitPerSearch) {
                    LastRequest = CurrentRequest;
                    CurrentRequest = null;
                    LastRequest.JustFailed();
                    _cellListIteration++;
                    return PathResult.NotFound;
                }

                allowedNodesLeftThisFrame--;
                nodesProcessedInCurrentSearch++;
                (int x, int y, int cost)[]
                    transitions = _currentX % 3 == 0 && _currentY % 3 == 0
                        ? _centerTransitions
                        : _vertexTransitions;
                // Center cells use the twelve-move table and other cells the six-move table. The
                // modulo test relies on coordinates being non-negative, which the bounds checks
                // keep true.
                for (int i = 0; i < transitions.Length; i++) {
                    int nextX = _currentX + transitions[i].x;
                    if (nextX < 0 || nextX >= _width) continue;
                    int nextY = _currentY + transitions[i].y;
                    if (nextY < 0 || nextY >= _length) continue;

                    int transitionCost = transitions[i].cost;
                    int nextCellID = nextX * _length + nextY;
                    int currentCellID = _currentX * _length + _currentY;

                    // Walkability is asked before the closed check, so the checker is consulted
                    // even for cells that are already finished.
                    if (!CanWalk(_currentX, _currentY, nextX, nextY, out CostReduction costReduction)) continue;
                    if (_closedList[nextCellID] == _cellListIteration) continue;

                    if (costReduction == CostReduction.Preferred)
                        transitionCost -= preferredMovementCostReduction;

                    // On a cell's first visit in this search, costs and parent are recorded and
                    // the cell is pushed. Otherwise it is relaxed only when the new G is lower,
                    // and because F can only drop, UpdateOpenList sifts it up.
                    if (_openList[nextCellID] != _cellListIteration) {
                        _openListCellG[nextCellID] = _openListCellG[currentCellID] + transitionCost;
                        _openListCellF[nextCellID] = _openListCellG[nextCellID] +
                                                     EstimateDistance(nextX, CurrentRequest.ToX, nextY, CurrentRequest.ToY);
                        _openListCellS[nextCellID] = _openListCellS[currentCellID] + 1;
                        _cellParentX[nextCellID] = _currentX;
                        _cellParentY[nextCellID] = _currentY;
                        AddToOpenList(nextX, nextY);
                    } else {
                        int g = _openListCellG[currentCellID] + transitionCost;
                        if (g < _openListCellG[nextCellID]) {
                            _openListCellG[nextCellID] = g;
                            _openListCellF[nextCellID] = g + EstimateDistance(nextX, CurrentRequest.ToX,
                                                             nextY, CurrentRequest.ToY);
                            _openListCellS[nextCellID] = _openListCellS[currentCellID] + 1;
                            _cellParentX[nextCellID] = _currentX;
                            _cellParentY[nextCellID] = _currentY;
                            UpdateOpenList(nextX, nextY);
                        }
                    }
                }

                // An empty heap ends the loop with the current cell at (-1, -1), which can never
                // equal the goal.
                if (!RemoveCheapestCellFromOpenList()) break;
            }

            _cellListIteration++;
            // Before the counter overflows it restarts at 1, and both stamp arrays are zeroed so
            // no stale stamp can equal a new value.
            if (_cellListIteration >= 2147483646) {
                _cellListIteration = 1;
                for (int i = 0; i < _width; i++) {
                    for (int j = 0; j < _length; j++) {
                        _closedList[i * _length + j] = 0;
                        _openList[i * _length + j] = 0;
                    }
                }
            }

            if (_currentX == CurrentRequest.ToX && _currentY == CurrentRequest.ToY) {
                // Example: a goal reached in three steps has S 3, so length is 4.
                int length = _openListCellS[_currentX * _length + _currentY] + 1;
                // A DistanceLimit of zero or less means no limit. A longer path ends with
                // JustHardFailed and DistanceLimit, which the queuer does not retry.
                if (CurrentRequest.DistanceLimit <= 0 || CurrentRequest.DistanceLimit >= length) {
                    int[] x = new int[length], y = new int[length];
                    _currentX = CurrentRequest.ToX;
                    _currentY = CurrentRequest.ToY;
                    // Walks parents back from the goal and fills the arrays from the end, so index
                    // 0 ends up as the start.
                    for (int i = length - 1; i >= 0; i--) {
                        x[i] = _currentX;
                        y[i] = _currentY;
                        // The old x is kept because _currentX is overwritten before the parent y
                        // is read.
                        int preX = _currentX;
                        _currentX = _cellParentX[_currentX * _length + _currentY];
                        _currentY = _cellParentY[preX * _length + _currentY];
                    }

                    CurrentRequest.SetResultingPath(length, x, y, this);
                    LastRequest = CurrentRequest;
                    CurrentRequest = null;
                    LastRequest.JustRetrieved();
                    return PathResult.Found;
                }

                LastRequest = CurrentRequest;
                CurrentRequest = null;
                LastRequest.JustHardFailed();
                return PathResult.DistanceLimit;
            }

            // Reached when the heap emptied without reaching the goal.
            LastRequest = CurrentRequest;
            CurrentRequest = null;
            LastRequest.JustFailed();
            return PathResult.NotFound;
        }

        /// <summary>
        /// Bumping the counter discards the stamps of the abandoned search; LastRequest is cleared
        /// either way.
        /// </summary>
        public void Cancel() {
            if (CurrentRequest != null) {
                CurrentRequest.Cancelled();
                CurrentRequest = null;
                _cellListIteration++;
            }

            LastRequest = null;
        }

        /// <summary>
        /// Appends a new entry at the end of the heap and sifts it up while its F is strictly lower
        /// than its parent's. Equal F values therefore leave older entries nearer the root.
        /// </summary>
        private void AddToOpenList(int newCellX, int newCellY) {
            _openListSize++;
            _openListBinaryHeap[_openListSize] = _cellsAddedToOpenList;
            _openListCellX[_cellsAddedToOpenList] = newCellX;
            _openListCellY[_cellsAddedToOpenList] = newCellY;
            _cellsAddedToOpenList++;
            _openList[newCellX * _length + newCellY] = _cellListIteration;
            int cellPosition = _openListSize;
            while (cellPosition != 1) {
                if (_openListCellF[_openListCellX[_openListBinaryHeap[cellPosition]] * _length +
                                   _openListCellY[_openListBinaryHeap[cellPosition]]] >=
                    _openListCellF[_openListCellX[_openListBinaryHeap[cellPosition / 2]] * _length +
                                   _openListCellY[_openListBinaryHeap[cellPosition / 2]]]) break;
                (_openListBinaryHeap[cellPosition / 2], _openListBinaryHeap[cellPosition]) = (
                    _openListBinaryHeap[cellPosition], _openListBinaryHeap[cellPosition / 2]);
                cellPosition /= 2;
            }
        }

        /// <summary>
        /// Finds the cell's heap slot by linear scan, then sifts it up. A cell that is not found
        /// leaves position 1, so nothing moves.
        /// </summary>
        private void UpdateOpenList(int givenCellX, int givenCellY) {
            int cellPosition = 1;
            for (int i = 1; i <= _openListSize; i++) {
                if (_openListCellX[_openListBinaryHeap[i]] != givenCellX ||
                    _openListCellY[_openListBinaryHeap[i]] != givenCellY) continue;
                cellPosition = i;
                break;
            }

            while (cellPosition != 1) {
                if (_openListCellF[_openListCellX[_openListBinaryHeap[cellPosition]] * _length +
                                   _openListCellY[_openListBinaryHeap[cellPosition]]] >=
                    _openListCellF[_openListCellX[_openListBinaryHeap[cellPosition / 2]] * _length +
                                   _openListCellY[_openListBinaryHeap[cellPosition / 2]]]) break;
                (_openListBinaryHeap[cellPosition], _openListBinaryHeap[cellPosition / 2]) = (
                    _openListBinaryHeap[cellPosition / 2], _openListBinaryHeap[cellPosition]);
                cellPosition /= 2;
            }
        }

        /// <summary>
        /// Pops the root into the current cell and marks it closed, then moves the last entry to
        /// the root. It sifts that entry down toward the smaller child until neither child is
        /// cheaper.
        /// </summary>
        private bool RemoveCheapestCellFromOpenList() {
            if (_openListSize > 0) {
                _currentX = _openListCellX[_openListBinaryHeap[1]];
                _currentY = _openListCellY[_openListBinaryHeap[1]];
                _closedList[_currentX * _length + _currentY] = _cellListIteration;

                _openListBinaryHeap[1] = _openListBinaryHeap[_openListSize];
                _openListSize--;

                int cellPosition = 1;
                while (true) {
                    int newCellPosition = cellPosition;
                    if (_openListSize >= cellPosition * 2) {
                        if (_openListCellF[_openListCellX[_openListBinaryHeap[cellPosition * 2]] * _length +
                                           _openListCellY[_openListBinaryHeap[cellPosition * 2]]]
                            < _openListCellF[_openListCellX[_openListBinaryHeap[cellPosition]] * _length +
                                             _openListCellY[_openListBinaryHeap[cellPosition]]])
                            newCellPosition = cellPosition * 2;

                        if (_openListSize >= cellPosition * 2 + 1 &&
                            _openListCellF[_openListCellX[_openListBinaryHeap[cellPosition * 2 + 1]] * _length +
                                           _openListCellY[_openListBinaryHeap[cellPosition * 2 + 1]]]
                            < _openListCellF[_openListCellX[_openListBinaryHeap[newCellPosition]] * _length +
                                             _openListCellY[_openListBinaryHeap[newCellPosition]]])
                            newCellPosition = cellPosition * 2 + 1;
                    }

                    if (newCellPosition == cellPosition) break;
                    (_openListBinaryHeap[cellPosition], _openListBinaryHeap[newCellPosition]) = (
                        _openListBinaryHeap[newCellPosition], _openListBinaryHeap[cellPosition]);

                    cellPosition = newCellPosition;
                }

                return true;
            }

            _currentX = -1;
            _currentY = -1;
            return false;
        }

        private bool CanWalk(int fromX, int fromY, int toX, int toY, out CostReduction costReduction) {
            return Checker.IsCoordWalkable(fromX, fromY, toX, toY, out costReduction);
        }

        /// <summary>
        /// Arguments are ordered fromX, toX, fromY, toY, and the call sites follow that order. The
        /// hex distance is scaled by 100/3 once it is at least nine more than the start-to-goal
        /// distance, and by 40/3 otherwise. Example with a target distance of 6: a distance of 6
        /// gives 80, and a distance of 15 gives 500.
        /// </summary>
        private int EstimateDistance(int fromX, int toX, int fromY, int toY) {
            int deltaX = toX - fromX;
            int deltaY = toY - fromY;
            int distance =
                Math.Max(Math.Abs(deltaX), Math.Max(Math.Abs(deltaY), Math.Abs(deltaX - deltaY)));
            if (distance >= _hexTargetDistance + 9) return distance * centerToCenterCost / 3;
            return distance * 40 / 3;
        }
    }
}
