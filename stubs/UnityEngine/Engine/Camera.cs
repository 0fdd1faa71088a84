// Stand-in for Unity's engine (UnityEngine.Camera), written from this game's calls.
namespace UnityEngine
{
    /// <summary>An orthographic camera over the whole Screen; renders nothing.</summary>
    public class Camera : Behaviour
    {
        private const float NearClipPlane = 0.3f;

        /// <summary>Half the view's height in world units.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// The ray from the near plane through a pixel (0,0 is the lower-left corner), along the
        /// camera's forward axis.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var aspect = (float)Screen.width / Screen.height;
            var viewX = (pos.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
            var viewY = (pos.y / Screen.height * 2f - 1f) * orthographicSize;
            var rotation = transform.rotation;
            var origin = transform.position + rotation * new Vector3(viewX, viewY, NearClipPlane);
            return new Ray(origin, rotation * new Vector3(0f, 0f, 1f));
        }
    }
}
