/*
 * Lose screen whose timed button element is stopped while the panel opens and played once it has
 * opened, so it restarts on each showing.
 */
using JetBrains.Annotations;
using QuickPanel;
using QuickUI;

namespace MicroTown
{
	public class LosePanel : Panel
	{
		public QuickTimedElement buttonTimedElement;

		public override void Initialized()
		{
		}

		public override void ManagedUpdate(float deltaTime)
		{
		}

		protected override void Opening()
		{
			buttonTimedElement.Stop();
		}

		protected override void Opened()
		{
			buttonTimedElement.Play();
		}

		protected override void Closing()
		{
		}

		protected override void Closed()
		{
		}
	}
}
