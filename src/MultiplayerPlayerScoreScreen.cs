/*
 * Fills a per-tier score table. OnEnable names the tiers, blanks the values and starts a
 * GetPlayerScore request. The success callback writes position, points and game count per tier,
 * and OnDisable cancels a request that is still pending.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiplayerPlayerScoreScreen : MonoBehaviour
{
	public MultiplayerSession session;
	
	public TextMesh[] tierLabels;
	public TextMesh[] positionsValues;
	public TextMesh[] pointsValues;
	public TextMesh[] gamesCntValues;
	
	protected MultiplayerWWW request;
	
	public virtual void OnEnable()
	{
		for (int i = 0; i < tierLabels.Length; i++)
		{
			// Row 0 keeps its label from the scene; later rows get their tier number.
			if (i > 0)
				tierLabels[i].text = Trl.GetFormat("tNetLabelTierFormat", i.ToString());
			positionsValues[i].text = string.Empty;
			pointsValues[i].text = string.Empty;
			gamesCntValues[i].text = string.Empty;
		}
		
		request = MultiplayerWWW.GetPlayerScore(new CallableAction<int[], int[], int[]>(CallbackGetPlayerScore), new CallableAction<MultiplayerWWWErrorCode>(CallbackGetPlayerScoreError));
	}
	
	public virtual void OnDisable()
	{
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
	
	public virtual void CallbackGetPlayerScore(int[] gamesCnt, int[] scores, int[] positions)
	{
		// Cleared so OnDisable does not cancel a finished request.
		request = null;
		
		for (int i = 0; i < gamesCnt.Length; i++)
		{
			// Tiers beyond the available rows are ignored.
			if (i >= tierLabels.Length)
				return;
			
			if (gamesCnt[i] > 0)
			{
				// A position of 0 is shown as the none mark even when games were played.
				if (positions[i] == 0)
					positionsValues[i].text = Trl.Get("tNetScoreNoneMark");
				else
					positionsValues[i].text = Trl.GetFormat("tNetPositionValueFormat", positions[i].ToString());
				pointsValues[i].text = scores[i].ToString();
				gamesCntValues[i].text = gamesCnt[i].ToString();
			}
			else
			{
				positionsValues[i].text = Trl.Get("tNetScoreNoneMark");
				pointsValues[i].text = Trl.Get("tNetScoreNoneMark");
				gamesCntValues[i].text = Trl.Get("tNetScoreNoneMark");
			}
		}
	}
	
	public virtual void CallbackGetPlayerScoreError(MultiplayerWWWErrorCode e)
	{
		// Only logged; the table keeps the blank values set in OnEnable.
		request = null;
		Debug.Log("CallbackGetPlayerScoreError: " + e);
	}
}
