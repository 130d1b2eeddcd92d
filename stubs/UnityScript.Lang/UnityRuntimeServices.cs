// Stand-in for the UnityScript runtime library (UnityScript.Lang.dll): UnityScript.Lang.UnityRuntimeServices.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj is IEnumerable e) return e.GetEnumerator();
			throw new ArgumentException("Cannot enumerate " + (obj == null ? "null" : obj.GetType().ToString()) + ".");
		}
	}
}
