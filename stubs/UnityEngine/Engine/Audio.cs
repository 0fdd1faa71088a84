// Stand-in for Unity's engine (UnityEngine.AudioSource, AudioClip, AudioListener), written from this game's calls.
namespace UnityEngine
{
    /// <summary>A sound asset; holds no samples.</summary>
    public sealed class AudioClip : Object
    {
    }

    /// <summary>Holds its clip and volume and plays nothing, so it is never playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool isPlaying => false;

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
