// Stand-in for Unity UI (UnityEngine.EventSystems.UIBehaviour), written from this game's calls.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}
