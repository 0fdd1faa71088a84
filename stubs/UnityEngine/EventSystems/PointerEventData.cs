// Stand-in for Unity UI (UnityEngine.EventSystems.PointerEventData), written from this game's calls.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}
