using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuickSaver
{
	/// <summary>
	/// Collects the load callbacks and invokes them grouped by priority, one per enumeration step,
	/// so the caller can spread the work over several iterations.
	/// </summary>
	public class DelayedCallbacks
	{
		/// <summary>
		/// Registration order is kept within a priority, so callbacks of equal priority run in the
		/// order they were added.
		/// </summary>
		readonly List<(MethodInfo method, bool hasVersionParameter, object instance, int priority)> _callbacks = new List<(MethodInfo method, bool hasVersionParameter, object instance, int priority)>();
		/// <summary>
		/// Walks each registered priority in ascending order and scans the list once per distinct
		/// priority; with priorities -5 and 100 that is 2 passes over the list.
		/// </summary>
		public IEnumerator Send(int version)
		{
			// The argument arrays are built once and reused for every invocation.
			var emptyParams = new object[0];
			var versionParams = new [] { version as object };

			foreach (var p in _callbacks.Select(c => c.priority).Distinct().OrderBy(x => x).ToList())
			{
				foreach (var m in _callbacks)
				{
					if(m.priority != p) continue;

					if (m.hasVersionParameter)
					{
						m.method.Invoke(m.instance, versionParams);
					}
					else
					{
						m.method.Invoke(m.instance, emptyParams);
					}

					// Yields after each callback so the caller decides when the next one runs.
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// Any method with parameters is taken to accept the single int version; parameter shape is
		/// not checked here.
		/// </summary>
		public void AddOnLoaded(MethodInfo callback, object instance, int priority)
		{
			var hasVersionParameter = callback.GetParameters().Length != 0;
			_callbacks.Add((callback, hasVersionParameter, instance, priority));
		}
	}
}
