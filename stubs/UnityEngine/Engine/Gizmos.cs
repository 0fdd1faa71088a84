// Stand-in for Unity's engine (UnityEngine.Gizmos), written from this game's calls.
namespace UnityEngine
{
    /// <summary>Editor drawing; holds its colour and draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
