/*
 * Keeps its game object active only when an enabled flag matches the current platform reported by
 * Platform; if none matches, Awake deactivates the object and, when destroyIfNotShow is set,
 * destroys it.
 */
using UnityEngine;

[System.Serializable]
public class PlatformCondition : MonoBehaviour {

	public bool showIfGoogle;
	public bool showIfAmazonUnderground;
	public bool showIfAmazonAppstore;
	public bool showIfAndroidAppsClub;
	public bool showIfWindowsPhone;
	public bool showIfWindowsStore;
	public bool showIfWindowsSteam;
	public bool showIfIOS;

	public bool showIfMacOsAppStore;
	public bool showIfMacOsSteam;

	public bool showIfLinuxSteam;

	public bool destroyIfNotShow;

	/// <summary>
	/// Every platform starts enabled, so a fresh component hides nothing until flags are cleared;
	/// destroyIfNotShow stays false.
	/// </summary>
	public PlatformCondition()
	{
		showIfGoogle = true;
		showIfAmazonUnderground = true;
		showIfAmazonAppstore = true;
		showIfAndroidAppsClub = true;
		showIfWindowsPhone = true;
		showIfWindowsStore = true;
		showIfWindowsSteam = true;
		showIfIOS = true;
		showIfMacOsAppStore = true;
		showIfMacOsSteam = true;
		showIfLinuxSteam = true;
	}

	public virtual void Awake()
	{
		bool isShow = false;
		if (showIfGoogle && Platform.google)
		{
			isShow = true;
		}
		if (showIfAmazonUnderground && Platform.amazonUnderground)
		{
			isShow = true;
		}
		if (showIfAmazonAppstore && Platform.amazonAppstore)
		{
			isShow = true;
		}
		if (showIfAndroidAppsClub && Platform.androidAppsClub)
		{
			isShow = true;
		}
		if (showIfWindowsPhone && Platform.winPhone)
		{
			isShow = true;
		}
		if (showIfWindowsStore && Platform.winStore)
		{
			isShow = true;
		}
		// The desktop Steam checks need both the operating system and Platform.steam; macOS
		// without Steam counts as the App Store build.
		if (showIfWindowsSteam && Platform.winStandalone && Platform.steam)
		{
			isShow = true;
		}
		if (showIfIOS && Platform.iOS)
		{
			isShow = true;
		}
		if (showIfMacOsAppStore && Platform.macOsStandalone && !Platform.steam)
		{
			isShow = true;
		}
		if (showIfMacOsSteam && Platform.macOsStandalone && Platform.steam)
		{
			isShow = true;
		}
		if (showIfLinuxSteam && Platform.linuxStandalone && Platform.steam)
		{
			isShow = true;
		}

		this.gameObject.SetActive(isShow);

		// Destruction follows only a deactivation, since activeSelf is false only when no flag
		// matched.
		if (!this.gameObject.activeSelf && destroyIfNotShow)
			GameObject.Destroy(gameObject);
	}

	public virtual void Main()
	{
	}
}
