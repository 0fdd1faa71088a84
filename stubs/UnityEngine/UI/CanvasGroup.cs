// Stand-in for Unity UI (UnityEngine.CanvasGroup), written from this game's calls: holds its opacity and raycast blocking.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; } = true;
    }
}
