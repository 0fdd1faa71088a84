// Stand-in for Unity's engine (UnityEngine.Assertions), written from this game's calls.
namespace UnityEngine.Assertions
{
    // TechPanel.cs imports this namespace and calls nothing in it.
    public static class Assert
    {
    }
}
