using System;

/// <summary>
/// Build configuration: a desktop (Steam) build for the operating system it runs on, with keyboard
/// and mouse, and the shop selling its real-money offers through the platform's billing.
/// </summary>
public static class Platform
{
	public static bool google = false;
	public static bool amazonAppstore = false;
	public static bool amazonUnderground = false;
	public static bool androidAppsClub = false;
	public static bool iOS = false;
	public static bool winPhone = false;
	public static bool winStore = false;
	public static bool winStandalone = OperatingSystem.IsWindows();
	public static bool macOsStandalone = OperatingSystem.IsMacOS();
	public static bool linuxStandalone = !OperatingSystem.IsWindows() && !OperatingSystem.IsMacOS();
	public static bool steam = true;

	public static bool keyboardAvailable = true;
	public static bool mouseAvailable = true;

	public static bool noIAPshop = false;

	public static bool testScreenshotsActive = false;
	public static bool testScreenshotsNoTripHours = false;
	public static bool testVersionWithoutSaves = false;
}
