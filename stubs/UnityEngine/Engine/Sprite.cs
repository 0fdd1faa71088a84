// Stand-in for Unity's engine (UnityEngine.Sprite), written from this game's calls.
namespace UnityEngine
{
    /// <summary>A sprite asset's values; draws nothing.</summary>
    public sealed class Sprite : Object
    {
        /// <summary>The sprite's extent in world units.</summary>
        public Bounds bounds { get; }

        public float pixelsPerUnit { get; } = 100f;
    }
}
