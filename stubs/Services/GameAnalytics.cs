// Stands in for the analytics service: events are only logged.
using UnityEngine;

public static class GameAnalytics
{
	public static void LogMissionVictory(string mission)
	{
		Debug.Log("Analytics: mission victory " + mission);
	}

	public static void LogMissionDefeat(string mission)
	{
		Debug.Log("Analytics: mission defeat " + mission);
	}
}
