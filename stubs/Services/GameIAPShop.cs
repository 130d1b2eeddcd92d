// Stands in for the in-app purchase shop (billing): nothing is paid for, nothing is free, no reward is on offer.
using UnityEngine;

public class GameIAPShop : MonoBehaviour
{
	public GameIAPShop_Callbacks gameCallbacks;

	public static bool HaveFreeBonusItem()
	{
		return false;
	}

	public static string GetFreeBonusItemSku()
	{
		return string.Empty;
	}

	public static bool IsWatchAdvertisementRewardPossible()
	{
		return false;
	}

	public static int GetWatchRewardVideoAdGold()
	{
		return 100;
	}

	/// <summary>
	/// Callers prefix the result with "tName_", so the sku itself is the rest of the key.
	/// </summary>
	public static string GetSkuForTrl(string sku)
	{
		return sku;
	}

	/// <summary>
	/// Reached only when a reward video reports it was watched; GameAdsController never shows one.
	/// </summary>
	public virtual void RewardVideoAdWatchedCallback(string sku)
	{
		Debug.Log("IAP: RewardVideoAdWatchedCallback " + sku);
		if (gameCallbacks)
			gameCallbacks.OnAddGoldReward(GetWatchRewardVideoAdGold());
	}
}
