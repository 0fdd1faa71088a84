/*
 * Assigns sequential integer indices to object instances by reference identity, so two equal but
 * distinct objects get separate indices.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuickSaver
{
	internal class SaveReferences
	{
		/// <summary>
		/// Keyed by reference identity, so each instance gets its own index.
		/// </summary>
		readonly Dictionary<object, int> _indices;



		public SaveReferences()
		{
			_indices = new Dictionary<object, int>(new ReferenceComparer());
		}



		public int GetIndex(object instance)
		{
			if (_indices.TryGetValue(instance, out int index))
			{
				return index;
			}

			return -1;
		}



		public int AddReference(object instance)
		{
			// Indices start at 0 in insertion order, so the first instance added gets 0;
			// Dictionary.Add throws if the instance is already present.
			_indices.Add(instance, _indices.Count);
			return _indices.Count - 1;
		}



		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y) => ReferenceEquals(x, y);
			public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
		}
	}
}
