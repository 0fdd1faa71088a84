// Stand-in for Unity's engine (UnityEngine.Cursor, CursorMode), written from this game's calls.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        /// <summary>Draws nothing; a null texture means the system cursor.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }
}
