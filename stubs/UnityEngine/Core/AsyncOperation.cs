// Stand-in for Unity's engine (UnityEngine.AsyncOperation), written from this game's calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The state of a scene load: progress rises over frames to 1, then isDone and completed.
    /// </summary>
    public class AsyncOperation
    {
        private Action<AsyncOperation> _completed;

        public float progress { get; internal set; }

        public bool isDone { get; private set; }

        /// <summary>Raised when the operation is done; a handler added afterwards runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value?.Invoke(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            var handlers = _completed;
            _completed = null;
            try
            {
                handlers?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
