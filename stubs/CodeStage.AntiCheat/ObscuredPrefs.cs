// Stand-in for Code Stage Anti-Cheat Toolkit: CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	// Keeps each value as a plain string under the same key in PlayerPrefs.
	public static class ObscuredPrefs
	{
		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
		public static string GetString(string key) { return PlayerPrefs.GetString(key); }
		public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
		public static void Save() { PlayerPrefs.Save(); }
	}
}
