/*
 * Attribute limited to fields and without members, so only its presence carries meaning.
 */
using System;

namespace MicroTown
{
	/// <summary>
	/// marker attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ValidateCodexText : Attribute
	{
		public ValidateCodexText()
		{
			
		}
	}
}
