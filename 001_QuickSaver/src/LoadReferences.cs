using System.Collections.Generic;

namespace QuickSaver
{
	/// <summary>
	/// Maps the saved reference indices back to the instances created while loading, so shared
	/// references resolve to one object.
	/// </summary>
	internal class LoadReferences
	{
		readonly Dictionary<int, object> _references;



		public LoadReferences()
		{
			_references = new Dictionary<int, object>();
		}



		/// <summary>
		/// Null for an index not loaded yet, which tells the caller the contents follow.
		/// </summary>
		public object GetReference(int index)
		{
			if (_references.TryGetValue(index, out object instance))
			{
				return instance;
			}

			return null;
		}



		/// <summary>
		/// Throws on a duplicate index; callers must check GetReference first.
		/// </summary>
		public void AddReference(int index, object instance)
		{
			_references.Add(index, instance);
		}
	}
}
