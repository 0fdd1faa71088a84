using UnityEngine;

namespace QuickStyler
{
    /// <summary>
    /// Base of the styling components: when the component comes alive it prepares, then applies
    /// its style to its own object.
    /// </summary>
    public abstract class QuickStyling : MonoBehaviour
    {
        private void Awake()
        {
            Prepare();
            Apply();
        }

        protected abstract void Prepare();

        protected abstract void Apply();
    }
}
