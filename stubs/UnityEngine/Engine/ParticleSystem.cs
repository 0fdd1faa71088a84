// Stand-in for Unity's engine (UnityEngine.ParticleSystem, ParticleSystemStopBehavior), written from this game's calls.
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Draws no particles. With no particles alive, Stop ends a playing system at once and sends
    /// OnParticleSystemStopped to the scripts on its GameObject.
    /// </summary>
    public class ParticleSystem : Component
    {
        private readonly EmissionModule _emission = new EmissionModule(new Burst[0]);
        private bool _playing;

        public MainModule main => new MainModule();

        public EmissionModule emission => _emission;

        public void Play()
        {
            _playing = true;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            if (!_playing)
                return;
            _playing = false;
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                var method = behaviour.GetType().GetMethod("OnParticleSystemStopped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                method?.Invoke(behaviour, null);
            }
        }

        public void Emit(int count)
        {
        }

        /// <summary>The system's main settings; with no particle simulated, a set value is dropped.</summary>
        public struct MainModule
        {
            public float simulationSpeed
            {
                set { }
            }
        }

        public struct EmissionModule
        {
            private readonly Burst[] _bursts;

            internal EmissionModule(Burst[] bursts)
            {
                _bursts = bursts;
            }

            public Burst GetBurst(int index) => _bursts[index];
        }

        public struct Burst
        {
            public short maxCount { get; }
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }
}
