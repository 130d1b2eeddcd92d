/*
 * Loads "key=value" lines from a text resource into a dictionary on the first lookup, then serves
 * each value as a float, int or bool. The typed getters all share that one cache, and
 * GetLocalizationsInfo splits one value into language entries.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Named tunables from Resources/Data/GameConfig.txt ("key=value" lines); a missing key reads as 0
/// or false.
/// </summary>
public static class GameConfig
{
	private static Dictionary<string, string> values;

	private static string Value(string key)
	{
		if (values == null)
		{
			values = new Dictionary<string, string>();
			TextAsset file = Resources.Load("Data/GameConfig") as TextAsset;
			foreach (string raw in file.text.Split('\n'))
			{
				string line = raw.Trim();
				int i = line.IndexOf('=');
				// i < 1 skips lines with no '=' (-1) and lines with an empty key (0); a repeated
				// key keeps its last value.
				if (line.StartsWith("#") || i < 1) continue;
				values[line.Substring(0, i)] = line.Substring(i + 1);
			}
		}
		string v;
		// "0" makes a missing key parse as 0 and read as false.
		return values.TryGetValue(key, out v) ? v : "0";
	}

	public static float GetConfigValueAsFloat(string key)
	{
		return float.Parse(Value(key), CultureInfo.InvariantCulture);
	}

	public static int GetConfigValueAsInt(string key)
	{
		return int.Parse(Value(key), CultureInfo.InvariantCulture);
	}

	public static bool GetConfigValueAsBool(string key)
	{
		string v = Value(key);
		// Only the exact text "true" or "1" counts, so "True" is false.
		return v == "true" || v == "1";
	}

	/// <summary>
	/// From "Localizations=code:Name,code:Name"; each language's texts are Texts/&lt;code&gt;.
	/// </summary>
	public static LocalizationInfo[] GetLocalizationsInfo()
	{
		// For example, "en:English,fr" gives code en named English, and code fr named fr.
		string[] entries = Value("Localizations").Split(',');
		LocalizationInfo[] infos = new LocalizationInfo[entries.Length];
		for (int i = 0; i < entries.Length; i++)
		{
			string[] p = entries[i].Split(':');
			infos[i] = new LocalizationInfo();
			infos[i].languageCode = p[0];
			infos[i].fileName = "Texts/" + p[0];
			infos[i].name = p.Length > 1 ? p[1] : p[0];
		}
		return infos;
	}
}
