/*
 * Lists the ways a shop item can be obtained, including gold and rewarded video.
 */
using UnityEngine;

[System.Serializable]
public enum IAPItemType {
	InAppPurchase,
	GoldPrice,
	FreeDailyReward,
	FreeWatchRewardVideoAd,
}
