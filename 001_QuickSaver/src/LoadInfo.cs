/*
 * Exposes an Iterations count that any code can read but only this assembly can set.
 */
namespace QuickSaver
{
	public class LoadInfo
	{
		public int Iterations { get; internal set; }
	}
}
