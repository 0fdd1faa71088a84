// Stand-in for Unity's engine (UnityEngine.Material), written from this game's calls.
namespace UnityEngine
{
    public class Material : Object
    {
        /// <summary>A copy of source with its values.</summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }
}
