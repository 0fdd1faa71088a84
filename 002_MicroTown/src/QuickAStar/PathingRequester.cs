/*
 * Abstract, saveable callback that receives a finished PathRequest together with its
 * PathRequestResult.
 */
using QuickSaver;

namespace QuickAStar
{
    [Saveable]
    public abstract class PathingRequester
    {
        public abstract void OnPathFinished(PathRequest request, PathRequestResult result);
    }
}
