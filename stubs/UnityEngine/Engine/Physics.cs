// Stand-in for Unity's engine (UnityEngine.Physics, Ray, RaycastHit), written from this game's calls.
namespace UnityEngine
{
    /// <summary>A world with no colliders: no ray hits anything.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            return false;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
        }
    }

    public struct RaycastHit
    {
        /// <summary>The transform of the collider hit; null when nothing was hit.</summary>
        public Transform transform => null;
    }
}
