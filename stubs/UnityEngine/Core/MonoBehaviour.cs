// Stand-in for Unity's engine (UnityEngine.MonoBehaviour), written from this game's calls.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A script component. EngineLoop sends it Awake, OnEnable, Start, Update, LateUpdate,
    /// OnDisable and OnDestroy, and steps its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live; // OnEnable sent and OnDisable not yet

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, routine);

        public void StopAllCoroutines() => EngineLoop.StopAllCoroutines(this);
    }
}
