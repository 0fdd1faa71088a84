using System;
using UnityEngine;

namespace QuickUI
{
    /// <summary>
    /// A timed reveal: once played, the children of this object are hidden until delay seconds
    /// have passed, then shown, and Finished fires duration seconds after that. Stop hides them
    /// again and cancels the run.
    /// </summary>
    public class QuickTimedElement : MonoBehaviour
    {
        public float delay;
        public float duration;

        public event Action Finished;

        private bool _playing;
        private float _elapsed;

        private void Update()
        {
            if (!_playing) return;

            _elapsed += Time.deltaTime;
            Step();
        }

        /// <summary>
        /// Starts from the beginning. With no delay and no duration, the children show and
        /// Finished fires within this call.
        /// </summary>
        public void Play()
        {
            _playing = true;
            _elapsed = 0;
            SetChildrenActive(false);
            Step();
        }

        public void Stop()
        {
            _playing = false;
            SetChildrenActive(false);
        }

        private void Step()
        {
            if (_elapsed < delay) return;

            SetChildrenActive(true);
            if (_elapsed >= delay + duration)
            {
                _playing = false;
                Finished?.Invoke();
            }
        }

        private void SetChildrenActive(bool active)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(active);
            }
        }
    }
}
