/*
 * Base for components that QuickSizeManager resizes. Each one registers in Start and unregisters
 * in OnDestroy, but only when a manager instance exists; without one, the manager never resizes
 * it.
 */
using UnityEngine;

namespace QuickSizing
{
    public abstract class QuickSizer : MonoBehaviour
    {
        // Paradigms
        void Start()
        {
            if (QuickSizeManager.Instance != null)
            {
                QuickSizeManager.Instance.Register(this);
            }
        }

        void OnDestroy()
        {
            if (QuickSizeManager.Instance != null)
            {
                QuickSizeManager.Instance.Unregister(this);
            }
        }
        
        // API
        public abstract void Resize();
    }
}
