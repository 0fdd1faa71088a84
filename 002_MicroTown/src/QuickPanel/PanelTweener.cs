/*
 * Abstract panel animation, started by Opening or Closing, polled through the Finished methods and
 * updated by PanelManager during transitions.
 */
using UnityEngine;

namespace QuickPanel
{
	public abstract class PanelTweener : MonoBehaviour
	{
		public abstract void Initialize(Panel panel);
		public abstract void ManagedUpdate(float deltaTime);

		public abstract void Opening();
		public abstract bool OpenTweenFinished();

		public abstract void Closing();
		public abstract bool CloseTweenFinished();
	}
}
