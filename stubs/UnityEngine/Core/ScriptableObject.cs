// Stand-in for Unity's engine (UnityEngine.ScriptableObject), written from this game's calls.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
