/*
 * Block activates the blocker and moves it to its parent's last child slot, over its siblings.
 * Unblock only deactivates it.
 */
using UnityEngine;

namespace QuickPanel
{
    public class InputBlocker : MonoBehaviour
    {
        public RectTransform blocker;
        
        public void Block()
        {
            blocker.gameObject.SetActive(true);
            blocker.transform.SetAsLastSibling();
        }

        public void Unblock()
        {
            blocker.gameObject.SetActive(false);
        }
    }
}
