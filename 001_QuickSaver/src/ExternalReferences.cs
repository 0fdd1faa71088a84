/*
 * Holds the arrays of instances that external save values resolve against.
 */
using System.Collections;

namespace QuickSaver
{
	internal class ExternalReferences
	{
		public readonly IEnumerable[] references;

		public ExternalReferences(IEnumerable[] references)
		{
			this.references = references;
		}
	}
}
