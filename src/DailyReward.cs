using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The pending daily reward won in the main menu, kept in PlayerPrefs until Player claims it in port,
/// with the real date of the last throw: the dice are offered again once that date has changed.
/// </summary>
public static class DailyReward
{
	public static int rewardGold;
	public static int rewardSkillPoint;
	public static int rewardRepairKit;
	public static string date;

	public static void Load()
	{
		rewardGold = PlayerPrefs.GetInt("DailyRewardGold", 0);
		rewardSkillPoint = PlayerPrefs.GetInt("DailyRewardSkillPoint", 0);
		rewardRepairKit = PlayerPrefs.GetInt("DailyRewardRepairKit", 0);
		date = PlayerPrefs.GetString("DailyRewardDate", string.Empty);
	}

	/// <summary>
	/// After a throw: the reward won, on today's date.
	/// </summary>
	public static void Save()
	{
		date = Today();
		Write();
	}

	public static void Clear()
	{
		rewardGold = 0;
		rewardSkillPoint = 0;
		rewardRepairKit = 0;
		Write();
	}

	public static bool IsNewDay()
	{
		Load();
		return date != Today();
	}

	static string Today()
	{
		return DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	}

	static void Write()
	{
		PlayerPrefs.SetInt("DailyRewardGold", rewardGold);
		PlayerPrefs.SetInt("DailyRewardSkillPoint", rewardSkillPoint);
		PlayerPrefs.SetInt("DailyRewardRepairKit", rewardRepairKit);
		PlayerPrefs.SetString("DailyRewardDate", date);
		PlayerPrefs.Save();
	}
}
