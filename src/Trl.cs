using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translations: texts of the current language from Resources/Texts/&lt;language&gt;.txt, "key=text"
/// lines where "\n" stands for a line break. A key without a text is returned as it is.
/// </summary>
public static class Trl
{
	private static string language;
	private static Dictionary<string, string> texts;

	private static void Load()
	{
		if (texts == null) SetLanguage("en");
	}

	public static string GetLanguage()
	{
		Load();
		return language;
	}

	public static void SetLanguage(string languageCode)
	{
		language = languageCode;
		texts = new Dictionary<string, string>();
		TextAsset file = Resources.Load("Texts/" + languageCode) as TextAsset;
		if (file == null) return;
		foreach (string raw in file.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			int i = line.IndexOf('=');
			if (line.StartsWith("#") || i < 1) continue;
			texts[line.Substring(0, i)] = line.Substring(i + 1).Replace("\\n", "\n");
		}
	}

	public static bool Has(string key)
	{
		Load();
		return texts.ContainsKey(key);
	}

	public static string Get(string key)
	{
		Load();
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>
	/// Fills {0}, {1}, ... of the text with args.
	/// </summary>
	public static string GetFormat(string key, params string[] args)
	{
		return string.Format(Get(key), args);
	}
}
