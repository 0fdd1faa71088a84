// Stand-in for Unity UI (UnityEngine.UI.Outline), written from this game's calls: holds its colour and distance, draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Outline : UIBehaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }
}
