// Stand-in for Unity's engine (UnityEngine.ParticleSystem, ParticleSystemStopBehavior), written from this game's calls.
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds its settings and draws no particles. With no particles alive, Stop ends a playing
    /// system at once and sends OnParticleSystemStopped to the scripts on its GameObject.
    /// </summary>
    public class ParticleSystem : Component
    {
        private readonly MainModule _main = new MainModule(new Settings());
        private readonly EmissionModule _emission = new EmissionModule(new Burst[0]);
        private bool _playing;

        public MainModule main => _main;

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

        /// <summary>The system's main settings; the struct is a handle onto the system's own values.</summary>
        public struct MainModule
        {
            private readonly Settings _settings;

            internal MainModule(Settings settings)
            {
                _settings = settings;
            }

            public float simulationSpeed
            {
                set => _settings.simulationSpeed = value;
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

        internal sealed class Settings
        {
            public float simulationSpeed = 1f;
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }
}
