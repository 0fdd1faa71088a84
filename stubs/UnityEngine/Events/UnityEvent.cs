// Stand-in for Unity's events (UnityEngine.Events.UnityEvent<T0>), written from this game's calls: the game only swaps whole events, and adds no listener.
namespace UnityEngine.Events
{
    public abstract class UnityEvent<T0>
    {
    }
}
