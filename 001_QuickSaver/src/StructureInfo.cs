namespace QuickSaver
{
	/// <summary>
	/// Class that can be given a few details about the structure of the type
	/// saved to an object. This information is used to build a lookup so that
	/// the load process can be optimized significantly.
	/// </summary>
	public class StructureInfo
	{
		/// <summary>
		/// Counts filled in internally when type records are built, used to size the load lookup.
		/// </summary>
		public int TypeCount { get; internal set; }
		public int ClassCount { get; internal set; }
		public int StructCount { get; internal set; }
		public int GenericTypeCount { get; internal set; }
	}
}
