/*
 * Common base, so reflection can find every saver attribute together.
 */
using System;

namespace QuickSaver
{
	public abstract class SaverAttribute : Attribute
	{
		protected SaverAttribute() { }
	}
}
