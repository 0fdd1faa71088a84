/*
 * Pooled wrapper around an AudioSource: Play assigns a clip and volume and starts playback, and
 * ManagedUpdate reports whether the source has stopped playing.
 */
using JetBrains.Annotations;
using MicroTown;
using OdinExtraAttributes;
using UnityEngine;

public class WorldAudioSource : MonoBehaviour, IPooledElement
{
    [ValidateNotNull]
    public AudioSource source;

    public void Created()
    {
    }

    public void Activated()
    {
    }

    public void Recycled()
    {
    }

    /// <summary>
    /// Also returns true when the source never started or is paused, since isPlaying is false in
    /// those cases as well.
    /// </summary>
    public bool ManagedUpdate(float deltaTime)
    {
        return !source.isPlaying;
    }

    public void Play([NotNull] AudioClip clip, float volume)
    {
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }
}
