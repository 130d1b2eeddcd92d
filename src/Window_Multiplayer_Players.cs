/*
 * Lists the other players from the multiplayer start roster in fixed name rows, each with a ban
 * button. Start fills rows in roster order until they run out, skipping the local player and any
 * entry whose account UID is 0. It stores each shown player's UID in playersUIDs, so a row index
 * maps to a UID. Unused rows are hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Window_Multiplayer_Players : MonoBehaviour
{
	public TextMesh[] playersNames;
	public GameObject[] playersBanButtons;
	public List<uint> playersUIDs = new List<uint>();
	public GameObject buttonClose;

	public virtual void Start()
	{
		int i;
		int row = 0;
		playersUIDs.Clear();
		if (MultiplayerGame.instance)
		{
			MultiplayerPlayer[] allPlayersOnStart = MultiplayerGame.instance.GetAllPlayersOnStart();
			for (i = 0; i < allPlayersOnStart.Length; i++)
			{
				// Row count is capped by the number of name rows, so any further eligible players
				// are not listed.
				if (allPlayersOnStart[i].networkNum != MultiplayerGame.instance.LocalPlayerNum() && allPlayersOnStart[i].accountUID != 0 && row < playersNames.Length)
				{
					playersNames[row].gameObject.SetActive(true);
					playersNames[row].text = allPlayersOnStart[i].name;
					// Players already banned get the label and no button.
					if (Player.IsNetBannedPlayerID(allPlayersOnStart[i].accountUID))
					{
						playersNames[row].text += " " + Trl.Get("tNetBannedPlayerLabel");
						playersBanButtons[row].SetActive(false);
					}
					else
					{
						playersBanButtons[row].SetActive(true);
					}

					playersUIDs.Add(allPlayersOnStart[i].accountUID);
					row++;
				}
			}
		}
		// Also runs when no multiplayer game exists, which hides every row.
		while (row < playersNames.Length)
		{
			playersNames[row].gameObject.SetActive(false);
			playersBanButtons[row].SetActive(false);
			row++;
		}
	}

	public virtual void OnEnable()
	{
		if (MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerVictoryOrDefeat())
		{
			// After victory or defeat, closing leads to the finish window instead.
			buttonClose.SendMessage("SetObjectToShow", Mission_UI.Instance().MultiplayerFinishMissionWindow);
		}
	}

	public virtual void OnBanPlayer(int idxName)
	{
		// Indexes into playersUIDs, which only holds filled rows.
		if (idxName >= 0 && idxName < playersUIDs.Count)
		{
			// The name text is stored before the ban label is appended to it.
			Player.AddNetBannedPlayerID(playersUIDs[idxName], playersNames[idxName].text);
			playersNames[idxName].text += " " + Trl.Get("tNetBannedPlayerLabel");
			playersBanButtons[idxName].SetActive(false);
		}
	}

	public virtual void Main()
	{
	}
}
