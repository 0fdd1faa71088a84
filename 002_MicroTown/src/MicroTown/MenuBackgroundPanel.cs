/*
 * Background panel with no logic of its own; all six lifecycle overrides are empty.
 */
using QuickPanel;

namespace MicroTown
{
	public class MenuBackgroundPanel : Panel
	{
		public override void Initialized()
		{
		}

		public override void ManagedUpdate(float deltaTime)
		{
		}

		protected override void Opening()
		{
		}

		protected override void Opened()
		{
		}

		protected override void Closing()
		{
		}

		protected override void Closed()
		{
		}
	}
}
