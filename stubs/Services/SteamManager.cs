// Stands in for the Steam client wrapper: Steam is never initialized.
using System;

public static class SteamManager
{
	public static bool Initialized = false;

#pragma warning disable 67 // never raised: there is no Steam overlay
	public static event Action<bool> overlayActivated;
#pragma warning restore 67
}
