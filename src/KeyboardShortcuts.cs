using UnityEngine;

/// <summary>
/// Keys of the game's keyboard shortcuts (KbdShortcut). The shortcuts a player may rebind are
/// listed with their default keys; changed keys are kept in PlayerPrefs ("KbdShortcut_" + name).
/// The other shortcuts (testing, free camera) have no key. While a key is being captured for
/// rebinding, the Back shortcut is blocked so the pressed key is not taken as Back.
/// </summary>
public static class KeyboardShortcuts
{
	[System.Serializable]
	public class CustomShortcutKey
	{
		public KbdShortcut shortcut;
		public KeyCode key;
		public KeyCode defaultKey;

		public CustomShortcutKey(KbdShortcut s, KeyCode k)
		{
			shortcut = s;
			key = k;
			defaultKey = k;
		}
	}

	private static CustomShortcutKey[] keys;

	private static bool backBlocked;

	public static CustomShortcutKey[] GetCustomShortcutKeys()
	{
		if (keys == null)
		{
			keys = new CustomShortcutKey[] {
				new CustomShortcutKey(KbdShortcut.KeyboardHelp, KeyCode.F1),
				new CustomShortcutKey(KbdShortcut.Back, KeyCode.Escape),
				new CustomShortcutKey(KbdShortcut.NextShip, KeyCode.Tab),
				new CustomShortcutKey(KbdShortcut.ZoomOnOff, KeyCode.Z),
				new CustomShortcutKey(KbdShortcut.ThrowBarrel, KeyCode.B),
				new CustomShortcutKey(KbdShortcut.Fire, KeyCode.Space),
				new CustomShortcutKey(KbdShortcut.ShowHideBatteries, KeyCode.G),
				new CustomShortcutKey(KbdShortcut.FireMortar, KeyCode.R),
				new CustomShortcutKey(KbdShortcut.MoveMortar, KeyCode.T),
				new CustomShortcutKey(KbdShortcut.LeftRightBatteries, KeyCode.Q),
				new CustomShortcutKey(KbdShortcut.FrontBackBatteries, KeyCode.E),
				new CustomShortcutKey(KbdShortcut.SelectBombs, KeyCode.Alpha4),
				new CustomShortcutKey(KbdShortcut.SelectChainballs, KeyCode.Alpha2),
				new CustomShortcutKey(KbdShortcut.SelectGrapeshots, KeyCode.Alpha3),
				new CustomShortcutKey(KbdShortcut.SelectCannonballs, KeyCode.Alpha1),
				new CustomShortcutKey(KbdShortcut.SelectDouble, KeyCode.Alpha5),
				new CustomShortcutKey(KbdShortcut.SetFrontSails, KeyCode.W),
				new CustomShortcutKey(KbdShortcut.SetBackSails, KeyCode.S),
				new CustomShortcutKey(KbdShortcut.ShowShipInfo, KeyCode.I),
				new CustomShortcutKey(KbdShortcut.ShowShipsList, KeyCode.L),
				new CustomShortcutKey(KbdShortcut.ShowCargoShop, KeyCode.C),
				new CustomShortcutKey(KbdShortcut.ShowMap, KeyCode.M),
				new CustomShortcutKey(KbdShortcut.ShowMultiplayerChat, KeyCode.Return),
				new CustomShortcutKey(KbdShortcut.Pause, KeyCode.P),
				new CustomShortcutKey(KbdShortcut.SteerLeft, KeyCode.A),
				new CustomShortcutKey(KbdShortcut.SteerRight, KeyCode.D),
			};
			foreach (CustomShortcutKey k in keys)
				if (PlayerPrefs.HasKey(PrefKey(k.shortcut)))
					k.key = (KeyCode)PlayerPrefs.GetInt(PrefKey(k.shortcut));
		}
		return keys;
	}

	private static string PrefKey(KbdShortcut s)
	{
		return "KbdShortcut_" + s;
	}

	private static KeyCode KeyOf(KbdShortcut s)
	{
		foreach (CustomShortcutKey k in GetCustomShortcutKeys())
			if (k.shortcut == s)
				return k.key;
		return KeyCode.None;
	}

	public static bool GetKeyDown(KbdShortcut s)
	{
		if (s == KbdShortcut.Back && backBlocked)
			return false;
		KeyCode k = KeyOf(s);
		return k != KeyCode.None && Input.GetKeyDown(k);
	}

	/// <summary>
	/// Held key. The engine stand-in's Input reports key presses only (no Input.GetKey), so the
	/// key counts on the frames it is pressed down.
	/// </summary>
	public static bool GetKey(KbdShortcut s)
	{
		KeyCode k = KeyOf(s);
		return k != KeyCode.None && Input.GetKeyDown(k);
	}

	/// <summary>The key's name; digit keys show as the digit.</summary>
	public static string GetKeyName(KbdShortcut s)
	{
		string n = KeyOf(s).ToString();
		return n.StartsWith("Alpha") ? n.Substring(5) : n;
	}

	public static void SetCustomShortcutKey(KbdShortcut s, KeyCode key)
	{
		foreach (CustomShortcutKey k in GetCustomShortcutKeys())
			if (k.shortcut == s)
				k.key = key;
	}

	public static void ResetCustomShortcuts()
	{
		foreach (CustomShortcutKey k in GetCustomShortcutKeys())
			k.key = k.defaultKey;
	}

	public static void SaveCustomChanges()
	{
		foreach (CustomShortcutKey k in GetCustomShortcutKeys())
			PlayerPrefs.SetInt(PrefKey(k.shortcut), (int)k.key);
	}

	public static void BlockBackShortcut()
	{
		backBlocked = true;
	}

	public static void UpdateBackShortcut()
	{
		backBlocked = false;
	}
}
