/*
 * Plain data holders: a parsed leaderboard row, and one cached server reply with the request
 * fields and game time that Start uses to match and expire it.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LeaderboardScore{
	public uint account_id;
	public string playerName = "";
	public int position;
	public int gamesCnt;
	public int points;
}

[System.Serializable]
public class CachedReply{
	public string logged_mail = "";
	public string action = "";
	public string param_Type = "";
	public string param_IncludePlayerScore = "";
	public string reply = "";
	public float time = 0;
}
