using System;

namespace QuickSaver
{
	/// <summary>
	/// A type that has this attribute means that this type was previously saved
	/// with a different definition, or a definition that has now changed.
	/// The attribute specifies how to convert the old type data to the new one.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event)]
	public class SavedBeforeAs : SaverAttribute
	{
		public readonly string oldName;


		/// <summary>
		/// Marks a class or struct type as being a previous version of a type that was changed.
		/// The old name must be specified to identify the old type.
		/// </summary>
		/// <param name="oldName">The old name given to the type when it was saved.
		/// Note that if the type is inside another type, marked with a SaveBeforeAs attribute,
		/// the name must include the extra type name as well if the said type doesn't have
		/// the SaveBeforeAs tag too.</param>
		public SavedBeforeAs(string oldName)
		{
			// An empty old name is rejected because it could not identify a type.
			if (oldName == null)
				throw new ArgumentNullException(nameof(oldName));

			if (oldName == "")
				throw new ArgumentOutOfRangeException(nameof(oldName));

			this.oldName = oldName;
		}
	}
}
