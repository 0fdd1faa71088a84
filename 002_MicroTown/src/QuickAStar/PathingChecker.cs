/*
 * Abstract, saveable base that declares the map width and length, a notice when a session starts
 * with its endpoints and request, and whether a move between two coordinates is walkable, with one
 * overload also giving a cost reduction.
 */
using QuickSaver;

namespace QuickAStar
{
    [Saveable]
    public abstract class PathingChecker
    {
        public abstract void SessionStarted(int fromX, int fromY, int toX, int toY, PathRequest request);
        public abstract int MapWidth();
        public abstract int MapLength();
        public abstract bool IsCoordWalkable(int fromX, int fromY, int toX, int toY);

        public abstract bool IsCoordWalkable(int fromX, int fromY, int toX, int toY,
            out PathSearcher.CostReduction costReduction);
    }
}
