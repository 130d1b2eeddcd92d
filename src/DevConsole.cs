using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug console: keeps the last log lines and one status line; lines go to the engine log too while
/// logging is on.
/// </summary>
public static class DevConsole
{
	public static bool logging = false;
	public static List<string> lines = new List<string>();
	public static string logLine = string.Empty;

	public static void Log(string text)
	{
		lines.Add(text);
		if (lines.Count > 200) lines.RemoveAt(0);
		if (logging) Debug.Log(text);
	}

	public static void SetLogLine(string text)
	{
		logLine = text;
	}

	public static void Clear()
	{
		lines.Clear();
		logLine = string.Empty;
	}

	public static bool IsLogging()
	{
		return logging;
	}
}
