/*
 * A panel tweener with no animation: every hook is empty and both finished checks return true. As
 * a result, Panel leaves Opening or Closing as soon as ProcessDesiredState next examines it.
 */
using UnityEngine;

namespace QuickPanel
{
    public class DefaultPanelTweener : PanelTweener
    {
        public override void Initialize(Panel panel)
        {
            // nothing to do
        }
        
        public override void ManagedUpdate(float deltaTime)
        {
            // nothing to do
        }

        public override void Opening()
        {
            // nothing to do
        }
        
        public override bool OpenTweenFinished()
        {
            return true;
        }

        public override void Closing()
        {
            // nothing to do
        }
        
        public override bool CloseTweenFinished()
        {
            return true;
        }
    }
}
