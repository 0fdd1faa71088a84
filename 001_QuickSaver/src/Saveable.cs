using System;

namespace QuickSaver
{
	/// <summary>
	/// Marks a class or struct whose [Save] members can be saved by a Saver of the same scope.
	/// Derived classes must carry it too, but an unmarked class between two marked ones still
	/// counts as saveable for its members and callbacks.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Class |
		AttributeTargets.Struct,
		AllowMultiple = false,
		Inherited = true
		)]
	public class Saveable : SaverAttribute
	{
		/// <summary>
		/// Null means no scope; only a Saver made with the same scope saves the type.
		/// </summary>
		public readonly string scope;

		public Saveable()
		{
		}

		public Saveable(string scope)
		{
			this.scope = scope;
		}
	}
}
