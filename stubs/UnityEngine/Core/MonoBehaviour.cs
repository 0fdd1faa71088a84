// Stand-in for Unity's engine (UnityEngine.MonoBehaviour), written from this game's calls.
namespace UnityEngine
{
    /// <summary>
    /// A script component. EngineLoop sends it Awake, OnEnable, Start, Update, LateUpdate,
    /// OnDisable and OnDestroy.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live; // OnEnable sent and OnDisable not yet
    }
}
