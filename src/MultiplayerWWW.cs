/*
 * Sends one form POST to the cloud-save server per request object, for player-name, score and
 * leaderboard actions. A static factory makes a scene-persistent GameObject carrying the
 * component, and Unity runs its Start coroutine. Start checks the login, serves recent score or
 * leaderboard replies from a static cache, or posts session credentials with the action's
 * parameters. The reply is parsed by action and handed to the caller's callback. The object
 * destroys itself after a result, an error or a cancel. Changing the name or sending a score
 * empties the cache.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MultiplayerWWW  : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Server action name; it also picks the reply parser and the cache rules.
	/// </summary>
	protected string action;
	protected Dictionary<string, string> @params;
	protected Boo.Lang.ICallable returnCallback;
	protected Boo.Lang.ICallable errorCallback;
	/// <summary>
	/// Checked after the download, so a cancelled request reports nothing.
	/// </summary>
	protected bool cancelRequest;



	[NonSerialized]
	protected static List<CachedReply> cachedReplies = new List<CachedReply>();


	public virtual IEnumerator Start()
	{
		if (!CloudSave_GameInterface.instance)
		{
			// The error is reported a frame later, after the factory has already returned the
			// request to its caller.
			yield return null;
			ErrorCallback(MultiplayerWWWErrorCode.CloudSaveNotInitialized);
			yield break;
		}
		if (!CloudSave_UserSession.IsLoggedIn())
		{
			yield return null;
			ErrorCallback(MultiplayerWWWErrorCode.CloudSaveNotLoggedIn);
			yield break;
		}


		// idx advances only when nothing is removed, because RemoveAt shifts the next entry into
		// the current slot.
		int	idx = 0;
		while (idx < cachedReplies.Count)
		{
			bool	useCached = false;
			if (Time.time - cachedReplies[idx].time > 300)
			{
				cachedReplies.RemoveAt(idx);
			}
			else if (cachedReplies[idx].logged_mail == CloudSave_UserSession.logged_email && cachedReplies[idx].action == action)
			{
				if (action == "Multi_GetPlayerScore")
					useCached = true;
				else if (action == "Multi_GetScoreLeaderboard" && cachedReplies[idx].param_Type == @params["Type"] && cachedReplies[idx].param_IncludePlayerScore == @params["IncludePlayerScore"])
					useCached = true;

				if (useCached)
				{
					ReturnResult(cachedReplies[idx].reply);
					// ReturnResult cached the reply once more; the first copy keeps its time.
					cachedReplies.RemoveAt(cachedReplies.Count - 1);
					yield break;
				}

				idx++;
			}
			else
			{
				idx++;
			}
		}


		WWWForm	form = new WWWForm();
		form.AddField("Action", action);
		form.AddField("Hash", CloudSave_Config.gameHashCode);
		form.AddField("GameName", CloudSave_GameInterface.instance.GetGameID());
		form.AddField("GameVersion", CloudSave_GameInterface.instance.GetGameVersion());
		form.AddField("SID", CloudSave_UserSession.session_id);
		form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
		form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
		foreach(var pair in @params)
			form.AddField(pair.Key, pair.Value);

		WWW	w = new WWW(CloudSave_Config.URLtoServer, form);
		yield return w;

		if (cancelRequest)
		{
			Destroy(gameObject);
			yield break;
		}

		// Transport failures go to the error callback. A reply that contains "error" still counts
		// as a result and is only logged.
		if (w.error != null)
		{
			ErrorCallback(MultiplayerWWWErrorCode.ErrorConnectingServer);
			yield break;
		}


		if (w.text.ToLower().Contains("error"))
			UnityEngine.Debug.LogError("MultiplayerWWW: error result: " + w.text);

		ReturnResult(w.text);
	}


	protected virtual void ErrorCallback(MultiplayerWWWErrorCode e)
	{
		UnityEngine.Debug.Log("MultiplayerWWW: ErrorCallback " + e);
		if (errorCallback != null)
			errorCallback.Call(new object[] { e });

		Destroy(gameObject);
	}


	/// <summary>
	/// Copies the parameters, so later changes to the caller's dictionary don't reach the request,
	/// and a null dictionary becomes an empty one. DontDestroyOnLoad keeps the request alive across
	/// scene loads.
	/// </summary>
	protected static MultiplayerWWW CreateRequest(string _action, Dictionary<string,string> _params, Boo.Lang.ICallable _returnCallback, Boo.Lang.ICallable _errorCallback)
	{
		GameObject	go = new GameObject("MultiplayerWWW_" + _action);
		UnityEngine.Object.DontDestroyOnLoad(go);
		MultiplayerWWW	mp = (MultiplayerWWW) go.AddComponent(typeof(MultiplayerWWW));
		mp.action = _action;
		mp.@params = new Dictionary<string, string>();
		if (_params != null)
		{
			foreach (KeyValuePair<string, string> pair in _params)
				mp.@params[pair.Key] = pair.Value;
		}
		mp.returnCallback = _returnCallback;
		mp.errorCallback = _errorCallback;

		return mp;
	}


	/// <summary>
	/// Caches player-score and leaderboard replies with the current time, then parses by action.
	/// Other actions skip parsing. The callback in each branch runs before Destroy.
	/// </summary>
	protected virtual void ReturnResult(string reply)
	{
		CachedReply	cache = null;
		if (action == "Multi_AddPlayerScore")
		{
			if (returnCallback != null)
				returnCallback.Call(new object[] {});
		}
		else if (action == "Multi_GetPlayerScore")
		{
			cache = new CachedReply();
			cache.logged_mail = CloudSave_UserSession.logged_email;
			cache.action = action;
			cache.reply = reply;
			cache.time = Time.time;
			cachedReplies.Add(cache);

			ParseGetPlayerScore(reply);
		}
		else if (action == "Multi_GetScoreLeaderboard")
		{
			cache = new CachedReply();
			cache.logged_mail = CloudSave_UserSession.logged_email;
			cache.action = action;
			cache.param_Type = @params["Type"];
			cache.param_IncludePlayerScore = @params["IncludePlayerScore"];
			cache.reply = reply;
			cache.time = Time.time;
			cachedReplies.Add(cache);

			ParseGetScoreLeaderboard(reply);
		}
		else if (action == "Multi_ChangePlayerName")
		{
			ParseChangePlayerName(reply);
		}
		else if (action == "ResetAddSkuItems")
		{
			// no parse, do nothing
		}


		Destroy(gameObject);
	}


	/// <summary>
	/// Index 0 holds totals and indices 1 to the max tier hold per-tier values. Unparsable values
	/// and out-of-range tiers are skipped, and &lt;NO_SCORE&gt; leaves all zeros. For example,
	/// POINTS_2=150 sets points[2] to 150.
	/// </summary>
	protected virtual void ParseGetPlayerScore(string reply)
	{
		int[] gamesCnt = new int[ShipData.GetMaxTier() + 1];
		int[] points = new int[ShipData.GetMaxTier() + 1];
		int[] position = new int[ShipData.GetMaxTier() + 1];
		for (int i = 0; i < points.Length; ++i)
		{
			gamesCnt[i] = 0;
			points[i] = 0;
			position[i] = 0;
		}

		if (!reply.Contains("<NO_SCORE>"))
		{
			string	resultReply = null;
			if (CloudSave_Utils.GetValueInsideTag(reply, "SCORE_PLAYER", ref resultReply))
			{
				Dictionary<string, string>	keyValues = CloudSave_Utils.ParseKeysAssignedValues(resultReply, ',');
				foreach (KeyValuePair<string, string> kv in keyValues)
				{
					int		value;
					int		idx;
					if (!int.TryParse(kv.Value, out value))
						continue;

					if (kv.Key.ToUpper() == "GAMES_TOTAL")
						gamesCnt[0] = value;
					else if (kv.Key.ToUpper() == "POINTS_TOTAL")
						points[0] = value;
					else if (kv.Key.ToUpper() == "POSITION_TOTAL")
						position[0] = value;
					else if (kv.Key.StartsWith("GAMES_", StringComparison.OrdinalIgnoreCase) && int.TryParse(kv.Key.Substring("GAMES_".Length), out idx) && idx > 0 && idx < gamesCnt.Length)
						gamesCnt[idx] = value;
					else if (kv.Key.StartsWith("POINTS_", StringComparison.OrdinalIgnoreCase) && int.TryParse(kv.Key.Substring("POINTS_".Length), out idx) && idx > 0 && idx < points.Length)
						points[idx] = value;
					else if (kv.Key.StartsWith("POSITION_", StringComparison.OrdinalIgnoreCase) && int.TryParse(kv.Key.Substring("POSITION_".Length), out idx) && idx > 0 && idx < position.Length)
						position[idx] = value;
				}

			}
		}

		if (returnCallback != null)
			returnCallback.Call(new object[] {gamesCnt, points, position});
	}


	/// <summary>
	/// The LEADERBOARD tag gives the tier, with TOTAL meaning 0. Each SCORE_PLAYER block becomes
	/// one row, and its NAME is decoded from Base64 UTF-8. Any GAMES_, POINTS_ or POSITION_ key
	/// fills its single field whatever the suffix; if several appear, the last one wins.
	/// </summary>
	protected virtual void ParseGetScoreLeaderboard(string reply)
	{
		int	tier = 0;

		string	value = null;
		if (CloudSave_Utils.GetValueOfTag(reply, "LEADERBOARD", ref value))
		{
			if (string.Equals(value, "TOTAL", StringComparison.OrdinalIgnoreCase))
				tier = 0;
			else if (int.TryParse(value, out int tmpTier))
				tier = tmpTier;
		}

		bool		loggedAccountFound = false;
		List<LeaderboardScore>	list = new List<LeaderboardScore>();
		LeaderboardScore	lScore = null;
		string[]			resultReplies = CloudSave_Utils.GetValuesInsideTags(reply, "SCORE_PLAYER");
		for (int i = 0; i < resultReplies.Length; ++i)
		{
			Dictionary<string, string>	keyValues = CloudSave_Utils.ParseKeysAssignedValues(resultReplies[i], ',');
			lScore = new LeaderboardScore();
			lScore.account_id = 0;
			foreach (KeyValuePair<string, string> kv in keyValues)
			{
				if (kv.Key.ToUpper() == "ACCOUNT_ID")
				{
					if (int.TryParse(kv.Value, out int tmpAccId))
						lScore.account_id = (uint) tmpAccId;
				}
				else if (kv.Key.ToUpper() == "NAME")
				{
					byte[]	outStr = Convert.FromBase64String(kv.Value);
					lScore.playerName = Encoding.UTF8.GetString(outStr, 0, outStr.Length);
				}
				else if (kv.Key.StartsWith("GAMES_", StringComparison.OrdinalIgnoreCase))
				{
					if (int.TryParse(kv.Value, out int tmp))
						lScore.gamesCnt = tmp;
				}
				else if (kv.Key.StartsWith("POINTS_", StringComparison.OrdinalIgnoreCase))
				{
					if (int.TryParse(kv.Value, out int tmp))
						lScore.points = tmp;
				}
				else if (kv.Key.StartsWith("POSITION_", StringComparison.OrdinalIgnoreCase))
				{
					if (int.TryParse(kv.Value, out int tmp))
						lScore.position = tmp;
				}
			}

			// Rows without a positive account id are dropped.
			if ((int) lScore.account_id > 0)
			{
				list.Add(lScore);
				if (lScore.account_id == CloudSave_UserSession.logged_account_id)
					loggedAccountFound = true;
			}
		}


		// A logged-in player missing from the list is appended with zero scores.
		if (!loggedAccountFound && (int) CloudSave_UserSession.logged_account_id > 0)
		{
			lScore = new LeaderboardScore();
			lScore.account_id = CloudSave_UserSession.logged_account_id;
			lScore.playerName = CloudSave_UserSession.logged_player_name;
			lScore.gamesCnt = 0;
			lScore.points = 0;
			lScore.position = 0;
			list.Add(lScore);
		}

		if (returnCallback != null)
			returnCallback.Call(new object[] {tier, list.ToArray()});
	}


	/// <summary>
	/// On success the stored player name becomes the requested one before the callback runs. The
	/// settings screen compares its input against that stored name.
	/// </summary>
	protected virtual void ParseChangePlayerName(string reply)
	{
		bool	success = false;
		if (reply.Contains("<CHANGENAME_OK>"))
		{
			success = true;
			CloudSave_UserSession.logged_player_name = @params["PlayerName"];
		}

		if (returnCallback != null)
			returnCallback.Call(new object[] {success});
	}


	/// <summary>
	/// Clearing the callbacks keeps any late result or error from reaching the caller.
	/// </summary>
	public virtual void CancelRequest()
	{
		cancelRequest = true;
		returnCallback = null;
		errorCallback = null;
		Destroy(gameObject);
	}


	public static MultiplayerWWW ChangePlayerName(string name, Boo.Lang.ICallable callbackResult, Boo.Lang.ICallable callbackError)
	{
		// Emptied because cached leaderboard replies carry player names.
		cachedReplies.Clear();

		Dictionary<string, string>	@params = new Dictionary<string, string>();
		@params["PlayerName"] = name;

		return CreateRequest("Multi_ChangePlayerName", @params, callbackResult, callbackError);
	}


	public static MultiplayerWWW SendPlayerScore(int addPoints, int tier, uint masterServerSessionID, uint masterServerSessionKey, Boo.Lang.ICallable callbackResult, Boo.Lang.ICallable callbackError)
	{
		cachedReplies.Clear();

		Dictionary<string, string>	@params = new Dictionary<string, string>();
		@params["AddPoints"] = addPoints.ToString();
		@params["Type"] = tier.ToString();
		@params["SessionID"] = masterServerSessionID.ToString();
		@params["SessionKey"] = masterServerSessionKey.ToString();
		// The hash input joins the four decimal strings with no separator: 50, 2, 7 and 9 give
		// "50279" before salting.
		@params["SessionHash"] = CloudSave_Utils.MD5_encryptWithSalt(
									addPoints.ToString() + tier.ToString() + masterServerSessionID.ToString()
									+ masterServerSessionKey.ToString());

		MultiplayerWWW	mp = CreateRequest("Multi_AddPlayerScore", @params, callbackResult, callbackError);

		return mp;
	}


	public static MultiplayerWWW GetPlayerScore(Boo.Lang.ICallable callbackResult, Boo.Lang.ICallable callbackError)
	{
		return CreateRequest("Multi_GetPlayerScore", null, callbackResult, callbackError);
	}


	public static MultiplayerWWW GetScoreLeaderboard(int tier, bool includePlayer, Boo.Lang.ICallable callbackResult, Boo.Lang.ICallable callbackError)
	{
		Dictionary<string, string>	@params = new Dictionary<string, string>();
		// Tier 0 is sent as TOTAL, matching how the leaderboard parser reads the tier back.
		if (tier == 0)
			@params["Type"] = "TOTAL";
		else
			@params["Type"] = tier.ToString();
		@params["IncludePlayerScore"] = includePlayer ? "1" : "0";

		return CreateRequest("Multi_GetScoreLeaderboard", @params, callbackResult, callbackError);
	}


	public static MultiplayerWWW ResetAddSkuItems()
	{
		// Has no callbacks, and its reply is not parsed.
		return CreateRequest("ResetAddSkuItems", null, null, null);
	}


	public virtual void Main()
	{
	}
}
