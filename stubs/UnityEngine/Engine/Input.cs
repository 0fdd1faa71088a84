// Stand-in for Unity's engine (UnityEngine.Input), written from this game's calls.
namespace UnityEngine
{
    /// <summary>Answers as a machine with nothing pressed and the mouse resting at the screen's lower-left corner.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        public static bool anyKeyDown => false;

        public static bool GetKey(KeyCode key) => false;

        public static bool GetKeyDown(KeyCode key) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static bool GetMouseButtonUp(int button) => false;
    }
}
