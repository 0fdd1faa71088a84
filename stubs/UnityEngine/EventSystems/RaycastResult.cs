// Stand-in for Unity UI (UnityEngine.EventSystems.RaycastResult), written from this game's calls.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; }
    }
}
