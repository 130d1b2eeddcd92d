/*
 * Shows a score leaderboard by type: type 0 is the total board and types 1 to
 * ShipData.GetMaxTier() are per-tier boards. Next and prev cycle through the types with
 * wraparound. Each enable blanks the rows and requests the current type; the success callback
 * fills the rows and marks the logged-in player's row, and the error callback only logs. The
 * request field blocks paging while a fetch is pending and is cancelled on disable.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MultiplayerLeaderboardsScreen : MonoBehaviour
{
	public MultiplayerSession session;
	
	public TextMesh leaderboardTypeText;
	
	/// <summary>
	/// All four column arrays are indexed by the same row, so each needs at least as many entries
	/// as positionsValues.
	/// </summary>
	public TextMesh[] positionsValues;
	public TextMesh[] playerNamesValues;
	public TextMesh[] pointsValues;
	public TextMesh[] gamesCntValues;
	
	public Color ourScoreFontColor = new Color(1,0,0,1);
	public FontStyle ourScoreFontStyle = FontStyle.Bold;
	
	protected MultiplayerWWW request = null;
	
	protected int currLeaderboardType = 0;
	
	protected Color normalFontColor;
	protected FontStyle normalFontStyle;
	
	/// <summary>
	/// The default color and style are captured once from the first position cell, before any row
	/// is highlighted, so highlighted rows can be reset later.
	/// </summary>
	protected bool normalFontInitialized = false;
	
	public virtual void OnEnable()
	{
		if (!normalFontInitialized)
		{
			normalFontInitialized = true;
			
			normalFontColor = positionsValues[0].color;
			normalFontStyle = positionsValues[0].fontStyle;
		}

		for (int i = 0; i < positionsValues.Length; ++i)
		{
			positionsValues[i].text = String.Empty;
			playerNamesValues[i].text = String.Empty;
			pointsValues[i].text = String.Empty;
			gamesCntValues[i].text = String.Empty;
		}
	
		UpdateLeaderboardType();
		request = MultiplayerWWW.GetScoreLeaderboard(currLeaderboardType, true, new CallableAction<int, LeaderboardScore[]>(CallbackGetScoreLeaderboard), new CallableAction<MultiplayerWWWErrorCode>(CallbackGetScoreLeaderboardError));
	}

	public virtual void OnDisable()
	{
 	    // A pending request is cancelled when the screen hides, so each enable starts with its own
 	    // request.
 	    if (request)
 	    {
	        request.CancelRequest();
			request = null;
 	    }
	}

	public virtual void OnBack()
	{
		session.OnBackToStartScreen();
	}

	public virtual void OnNextLeaderboard()
	{
		// A non-null request means a fetch is in flight, and paging is ignored until a callback
		// clears it.
		if (request)
			return;
		
		currLeaderboardType++;
		// Going past the highest tier wraps back to 0. With a max tier of 3, the types cycle 0, 1,
		// 2, 3, 0.
		if (currLeaderboardType > ShipData.GetMaxTier())
			currLeaderboardType = 0;
		
		UpdateLeaderboardType();
		request = MultiplayerWWW.GetScoreLeaderboard(currLeaderboardType, true, new CallableAction<int, LeaderboardScore[]>(CallbackGetScoreLeaderboard), new CallableAction<MultiplayerWWWErrorCode>(CallbackGetScoreLeaderboardError));
	}

	public virtual void OnPrevLeaderboard()
	{
		if (request)
			return;
			
		currLeaderboardType--;
		// Stepping below 0 wraps to the highest tier.
		if (currLeaderboardType < 0)
			currLeaderboardType = ShipData.GetMaxTier();
	
		UpdateLeaderboardType();
		request = MultiplayerWWW.GetScoreLeaderboard(currLeaderboardType, true, new CallableAction<int, LeaderboardScore[]>(CallbackGetScoreLeaderboard), new CallableAction<MultiplayerWWWErrorCode>(CallbackGetScoreLeaderboardError));
	}

	public virtual void UpdateLeaderboardType()
	{
		if (currLeaderboardType == 0)
			leaderboardTypeText.text = Trl.Get("tNetLeaderboardNameTotal");
		else
			leaderboardTypeText.text = Trl.GetFormat("tNetLeaderboardNameTierFormat", currLeaderboardType.ToString());
	}

	public virtual void CallbackGetScoreLeaderboard(int type, LeaderboardScore[] leaderboard)
	{
 	    request = null;
		
		int i;
		
		// Entries beyond the row count are dropped, and the second loop blanks the rows after the
		// last entry. Three entries on ten rows blanks rows 3 to 9.
		for (i = 0; i < leaderboard.Length; ++i)
		{
			if (i >= positionsValues.Length)
			{
				break;
			}

			playerNamesValues[i].text = leaderboard[i].playerName;
			
			// Position 0 marks an entry with no score, so all three numeric columns show the none
			// mark.
			if (leaderboard[i].position == 0)
			{
				positionsValues[i].text = Trl.Get("tNetScoreNoneMark");
				pointsValues[i].text = Trl.Get("tNetScoreNoneMark");
				gamesCntValues[i].text = Trl.Get("tNetScoreNoneMark");
			}
			else
			{
				positionsValues[i].text = Trl.GetFormat("tNetPositionValueFormat", leaderboard[i].position.ToString());
				pointsValues[i].text = leaderboard[i].points.ToString();
				gamesCntValues[i].text = leaderboard[i].gamesCnt.ToString();
			}
			
			// Every filled row is either highlighted or reset to the captured defaults, so a
			// highlight from a previous board does not carry over.
			if (leaderboard[i].account_id == CloudSave_UserSession.logged_account_id)
			{
				positionsValues[i].color = ourScoreFontColor;
				playerNamesValues[i].color = ourScoreFontColor;
				pointsValues[i].color = ourScoreFontColor;
				gamesCntValues[i].color = ourScoreFontColor;

				positionsValues[i].fontStyle = ourScoreFontStyle;
				playerNamesValues[i].fontStyle = ourScoreFontStyle;
				pointsValues[i].fontStyle = ourScoreFontStyle;
				gamesCntValues[i].fontStyle = ourScoreFontStyle;
			}
			else
			{
				positionsValues[i].color = normalFontColor;
				playerNamesValues[i].color = normalFontColor;
				pointsValues[i].color = normalFontColor;
				gamesCntValues[i].color = normalFontColor;

				positionsValues[i].fontStyle = normalFontStyle;
				playerNamesValues[i].fontStyle = normalFontStyle;
				pointsValues[i].fontStyle = normalFontStyle;
				gamesCntValues[i].fontStyle = normalFontStyle;
			}
		}
		
		for (; i < positionsValues.Length; ++i)
		{
			positionsValues[i].text = String.Empty;
			playerNamesValues[i].text = String.Empty;
			pointsValues[i].text = String.Empty;
			gamesCntValues[i].text = String.Empty;
		}
	}

	public virtual void CallbackGetScoreLeaderboardError(MultiplayerWWWErrorCode e)
	{
		request = null;
		
		Debug.Log("CallbackGetScoreLeaderboardError: " + e);
	}
} // class MultiplayerLeaderboardsScreen
