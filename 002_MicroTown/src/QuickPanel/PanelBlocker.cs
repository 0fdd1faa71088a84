/*
 * Base for a component tied to one panel through Initialize. BlockingSetup lists the modes that
 * DefaultPanelBlocker handles.
 */
using UnityEngine;

namespace QuickPanel
{
    public abstract class PanelBlocker : MonoBehaviour
    {
        public enum BlockingSetup
        {
            OnOpenAndClose,
            Always,
            Never
        }

        public abstract void Initialize(Panel panel);
    }
}
