namespace QuickSaver
{
	/// <summary>
	/// Class that can be used to check how many classes and different variables were saved.
	/// Mostly useful as a debugging tool for diagnostics.
	/// </summary>
	public class SaveInfo
	{
		/// <summary>
		/// Counters filled in during one save pass.
		/// </summary>
		public int UserClassesSaved { get; internal set; }
		public int MembersSaved { get; internal set; }
		public int EventSubscriptionsSaved { get; internal set; }
		public int Iterations { get; internal set; }
	}
}
