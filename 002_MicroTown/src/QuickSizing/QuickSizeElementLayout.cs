/*
 * A sizer whose Resize calls the target ElementLayout's LateUpdate directly, and does nothing when
 * no target is set.
 */
using MicroTown;
using UnityEngine;

namespace QuickSizing
{
    [ExecuteAlways]
    public class QuickSizeElementLayout : QuickSizer
    {
        public ElementLayout target;

        public override void Resize()
        {
            if (target == null) return;
            
            target.LateUpdate();
        }
    }
}
