// Stand-in for Unity's engine (UnityEngine.Behaviour), written from this game's calls.
namespace UnityEngine
{
    /// <summary>
    /// A component that can be switched off; switching a MonoBehaviour on or off sends it
    /// OnEnable / OnDisable while its GameObject is active.
    /// </summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour && !destroyed) EngineLoop.EnabledChanged(behaviour);
            }
        }

        // Only the instantiate code sets the state directly, before the clone comes alive.
        internal void SetEnabledQuietly(bool value) => _enabled = value;
    }
}
