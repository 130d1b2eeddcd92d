// Stand-in for the Unity engine API: UnityEngine.Debug, writing to the error stream.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		// The latest logged errors (at most 100), for tests to read.
		public static readonly List<string> errors = new List<string>();

		public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("[Warning] " + message); }

		public static void LogError(object message)
		{
			Console.Error.WriteLine("[Error] " + message);
			errors.Add(message == null ? "Null" : message.ToString());
			if (errors.Count > 100) errors.RemoveAt(0);
		}
	}
}
