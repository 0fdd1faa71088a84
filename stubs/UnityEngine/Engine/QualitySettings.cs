// Stand-in for Unity's engine (UnityEngine.QualitySettings), written from this game's calls.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
