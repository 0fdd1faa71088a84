using JetBrains.Annotations;
using QuickAStar;
using QuickCoord;
using QuickSaver;
using System.Collections.Generic;
using System.Linq;

namespace MicroTown
{
    /// <summary>
    /// Path resulted by path finding is represented by series of Coords approximated with given precisions.
    /// Source and Target Coords are real.
    /// Other path points are tile coordinates converted to Coord.
    /// Each Coord is not participating neither snapping nor pointer getting.
    /// This class tracks the current coord to be go to and processes other logical queries for path following. 
    /// </summary>
    [Saveable]
    public class PathTracker
    {
        /// <summary>
        /// Waypoints after pointifying and smoothing; _length matches its size.
        /// </summary>
        [Save] Coord[] _path;
        [Save] bool[] _centered;
        [Save] int _length;
        [Save] int _currentPosition;
        
        [Save] public State CurrentState { get; private set; }
        public enum State { Following, Arrived, Stuck }

        /// <summary>
        /// True while heading to the final waypoint, where the caller substitutes the real target
        /// coord.
        /// </summary>
        public bool LastStep => _currentPosition == _length - 1;

        public PathTracker(PathRequest request)
        {
            _length = request.ResultingPathLength;
            _path = new Coord[_length];
            _centered = new bool[_length];
            
            for (var i = 0; i < _length; ++i)
            {
                // use real coords as ends:
                if (i == _length - 1)
                {
                    // Raw path values are in thirds of a tile, so dividing by 3 gives tile units,
                    // e.g. raw 7 is 2.33.
                    _path[i] = new Coord(request.RawToX / 3f, request.RawToY / 3f);
                }
                else if (i == 0)
                {
                    _path[i] = new Coord(request.RawFromX / 3f, request.RawFromY / 3f);
                }
                else
                {
                    _path[i] = new Coord(request.ResultingPathX[i] / 3f, request.ResultingPathY[i] / 3f);
                }
                
                // A point lies on a tile center only when both raw values are multiples of 3, e.g.
                // (6, 9) is centered, (7, 9) is not.
                _centered[i] = request.ResultingPathX[i] % 3 == 0 && request.ResultingPathY[i] % 3 == 0;
            }

            var pointList = new List<(Coord, bool)>();
            
            for (var i = 0; i < _length; ++i)
            {
                pointList.Add((_path[i], _centered[i]));
            }

            // Pointify may change the point count, so length and centered flags are rebuilt from
            // its result.
            pointList = CoordPathSmoother.Pointify(pointList, DefinitionManager.Instance.globalValues.pathSmoothingPointifySegmentSize);
            
            _length = pointList.Count;
            _path = pointList.Select(c => c.Item1).ToArray();
            _centered = pointList.Select(c => c.Item2).ToArray();
            // Smoothing is applied after the centered flags are taken, so they describe the
            // unsmoothed points.
            _path = CoordPathSmoother.Smooth(_path, DefinitionManager.Instance.globalValues.pathSmoothingAveragingStrength);
            
            if (_length > 1)
            {
                // Index 0 is the start position, so following begins at the second point.
                _currentPosition = 1;
                CurrentState = State.Following;
            }
            else
            {
                // A path of one point or none means the unit is already there.
                CurrentState = State.Arrived;
            }
        }

        [LoadConstructor]
        private PathTracker() { } // save only

        public void Advance()
        {
            _currentPosition += 1;
            
            // Once past the last point, GetCoord must no longer be called.
            if (_currentPosition == _length) CurrentState = State.Arrived;
        }

        public void FailAdvancing()
        {
            CurrentState = State.Stuck;
        }

        [Pure]
        public (Coord coord, bool centered) GetCoord()
        {
            // Valid only while State is Following; otherwise the index may equal the length.
            return (_path[_currentPosition], _centered[_currentPosition]);
        }
    }
}
