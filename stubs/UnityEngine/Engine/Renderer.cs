// Stand-in for Unity's engine (UnityEngine.Renderer, SpriteRenderer, MeshRenderer), written from this game's calls.
namespace UnityEngine
{
    /// <summary>Holds what it would draw; draws nothing.</summary>
    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class MeshRenderer : Renderer
    {
    }
}
