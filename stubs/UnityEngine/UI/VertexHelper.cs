// Stand-in for Unity UI (UnityEngine.UI.VertexHelper), written from this game's calls: holds no vertices.
namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }
}
