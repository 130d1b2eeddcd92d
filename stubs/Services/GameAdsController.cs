// Stands in for the ads service: no ad is ever available or shown.
using System;
using UnityEngine;

public static class GameAdsController
{
	public static bool AdsAreActive()
	{
		return false;
	}

	public static bool IsAvailableRewardVideoAd()
	{
		return false;
	}

	public static bool IsShowingInterstitialNow()
	{
		return false;
	}

	public static void ShowTripFullScreen()
	{
		Debug.Log("Ads: ShowTripFullScreen (no ad)");
	}

	/// <summary>
	/// No video is shown, so callback is never called.
	/// </summary>
	public static void ShowRewardVideoAd(Action<string> callback, string sku)
	{
		Debug.Log("Ads: ShowRewardVideoAd " + sku + " (no ad)");
	}

	public static void OnHasRemovedAds()
	{
		Debug.Log("Ads: OnHasRemovedAds");
	}
}
