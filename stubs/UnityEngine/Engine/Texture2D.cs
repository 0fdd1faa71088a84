// Stand-in for Unity's engine (UnityEngine.Texture2D), written from this game's calls.
namespace UnityEngine
{
    /// <summary>A texture asset; this game only hands it to Cursor.SetCursor.</summary>
    public class Texture2D : Object
    {
    }
}
