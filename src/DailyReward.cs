using UnityEngine;

/// <summary>
/// The pending daily reward won in the main menu, kept in PlayerPrefs until Player claims it in port.
/// </summary>
public static class DailyReward
{
	public static int rewardGold;
	public static int rewardSkillPoint;
	public static int rewardRepairKit;

	public static void Load()
	{
		rewardGold = PlayerPrefs.GetInt("DailyRewardGold", 0);
		rewardSkillPoint = PlayerPrefs.GetInt("DailyRewardSkillPoint", 0);
		rewardRepairKit = PlayerPrefs.GetInt("DailyRewardRepairKit", 0);
	}

	public static void Save()
	{
		PlayerPrefs.SetInt("DailyRewardGold", rewardGold);
		PlayerPrefs.SetInt("DailyRewardSkillPoint", rewardSkillPoint);
		PlayerPrefs.SetInt("DailyRewardRepairKit", rewardRepairKit);
		PlayerPrefs.Save();
	}

	public static void Clear()
	{
		rewardGold = 0;
		rewardSkillPoint = 0;
		rewardRepairKit = 0;
		Save();
	}
}
