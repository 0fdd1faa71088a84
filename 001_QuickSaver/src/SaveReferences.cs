using System.Collections.Generic;

namespace QuickSaver
{
	/// <summary>
	/// Maps each saved object to a sequential index used to write shared references once.
	/// </summary>
	internal class SaveReferences
	{
		/// <summary>
		/// Uses the default equality of the keys, so types overriding Equals may share an index.
		/// </summary>
		readonly Dictionary<object, int> _indices;



		public SaveReferences()
		{
			_indices = new Dictionary<object, int>();
		}



		public int GetIndex(object instance)
		{
			if (_indices.TryGetValue(instance, out int index))
			{
				return index;
			}

			return -1;
		}



		/// <summary>
		/// Throws on a duplicate instance; callers must check GetIndex first.
		/// </summary>
		public int AddReference(object instance)
		{
			_indices.Add(instance, _indices.Count);
			return _indices.Count - 1;
		}
	}
}
