/*
 * Lobby screen for a manually launched multiplayer session. Rows list the local player first, then
 * the other players in game-list order. UpdatePlayers, GetPlayerIndexOnLineNum and OnStart all
 * walk the players in this same two-pass order, so a row index maps to the same player in each.
 * Team changes go through OnSetTeam: row 0 changes the local team while the player is not ready,
 * and other rows change only on the server. OnStart makes the ready checkbox and unready rows
 * blink, or the team buttons when a team would be empty, before it lets the game start.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MultiplayerManualLaunchSessionScreen : MonoBehaviour
{
	public MultiplayerSession session;
	public TextMesh[] playersTexts;
	public TextMesh[] playersShipsTexts;
	public GameObject[] playersTeamAButtons;
	public GameObject[] playersTeamBButtons;
	public GameObject startButton;
	public CloudSave_Checkbox readyCheckbox;

	/// <summary>
	/// Seconds passed with the StartBlinkTime messages sent to the checkbox, the row texts and the
	/// team buttons.
	/// </summary>
	protected float notReadyBlinkTime = 3.0f;
	
	/// <summary>
	/// Set on enable from the game type. When true, no team buttons are shown and OnStart skips the
	/// team check.
	/// </summary>
	protected bool noTeamsMode;
	
	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
		noTeamsMode = false;
		if (MultiplayerConfig.IsPlayersInOneTeamGameType(MultiplayerGame.instance.GetGameConfig().gameType))
			noTeamsMode = true;
	
		UpdatePlayers();
	}

    public virtual void Update()
	{
	}
	
	public virtual void UpdatePlayers()
	{
		int i;
		int idx = 0;
		MultiplayerPlayer localPlayer = null;

		if (MultiplayerGame.instance)
		{
			// The first pass puts the local player on row 0 and remembers that player for the
			// ready checkbox.
			for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
			if (MultiplayerGame.instance.GetPlayers()[i].networkNum == MultiplayerGame.instance.LocalPlayerNum())
			{
				localPlayer = MultiplayerGame.instance.GetPlayers()[i];
				UpdatePlayer(idx, i);
				idx++;
			}
			
			for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
			if (MultiplayerGame.instance.GetPlayers()[i].networkNum != MultiplayerGame.instance.LocalPlayerNum())
			{
				UpdatePlayer(idx, i);
				idx++;
			}
		}

		// Rows with no player are hidden by passing -1.
		for (; idx < playersTexts.Length; idx++)
			UpdatePlayer(idx, -1);
		
		if (localPlayer != null)
			readyCheckbox.isChecked = localPlayer.isReady;
			
		// Only the server sees the start button.
		if (MultiplayerGame.instance)
			startButton.gameObject.SetActive(MultiplayerGame.instance.IsServer());
	}
	
	public virtual void UpdatePlayer(int idxLine, int idxPlayer)
	{
		// A missing game or an out-of-range player hides the whole row, which is how unused rows
		// are cleared.
		if (!MultiplayerGame.instance || idxPlayer < 0 || idxPlayer >= MultiplayerGame.instance.GetPlayers().Count)
		{
			playersTexts[idxLine].gameObject.SetActive(false);
			playersShipsTexts[idxLine].gameObject.SetActive(false);
			playersTeamAButtons[idxLine].SetActive(false);
			playersTeamBButtons[idxLine].SetActive(false);
			return;
		}
		
		MultiplayerPlayer player = MultiplayerGame.instance.GetPlayers()[idxPlayer];
		
		// show player text.
		playersTexts[idxLine].gameObject.SetActive(true);
		playersTexts[idxLine].text = player.name;
		if (player.isReady)
			playersTexts[idxLine].text += " " + Trl.Get("tNetPlayerInfoReady");
		
		// show player ships
		playersShipsTexts[idxLine].gameObject.SetActive(true);
		playersShipsTexts[idxLine].text = Trl.Get("tNetPlayerInfoShipsLabel") + " ";
	
		System.Collections.Generic.List<MultiplayerShipInfo> shipsTypes = new System.Collections.Generic.List<MultiplayerShipInfo>();
		System.Collections.Generic.List<int> shipsCnt = new System.Collections.Generic.List<int>();
		
		// Groups the selected ships by type in first-seen order. Ships A, B, A give types [A, B]
		// with counts [2, 1].
		for (int j = 0; j < player.selectedShips.Count; j++)
		{
			int k;
			
			for (k = 0; k < shipsTypes.Count; k++)
			if (shipsTypes[k].type == player.selectedShips[j].type)
			{
				shipsCnt[k] = shipsCnt[k] + 1;
				break;
			}

			// The inner loop ran to the end without a match, so this type is new.
			if (k >= shipsTypes.Count)
			{
				shipsTypes.Add(player.selectedShips[j]);
				shipsCnt.Add(1);
			}
		}
		
		for (int j = 0; j < shipsTypes.Count; j++)
		{
			if (j > 0)
				playersShipsTexts[idxLine].text += ", ";

			// A count is shown only when it is above one, so the text reads like "2x <type> -
			// <tier>, <type> - <tier>".
			if (shipsCnt[j] > 1)
				playersShipsTexts[idxLine].text += shipsCnt[j] + "x ";
			
			playersShipsTexts[idxLine].text += Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), shipsTypes[j].type)) + " - " + Trl.GetFormat("tNetTierInfoFormat", ShipData.tier[(int)shipsTypes[j].type].ToString());
		}
		
		// clients see disabled team buttons on other players lines
		if (!MultiplayerGame.instance.IsServer() && player.networkNum != MultiplayerGame.instance.LocalPlayerNum())
		{
			playersTeamAButtons[idxLine].SetActive(true);
			playersTeamBButtons[idxLine].SetActive(true);
			playersTeamAButtons[idxLine].SendMessage("SetEnabled", false);
			playersTeamBButtons[idxLine].SendMessage("SetEnabled", false);
		}
		// show the team button of the player's currently selected team
		playersTeamAButtons[idxLine].SetActive((!noTeamsMode) && (player.team == MultiplayerTeam.TeamA));
		playersTeamBButtons[idxLine].SetActive((!noTeamsMode) && (player.team == MultiplayerTeam.TeamB));
	}
	
	// returns -1 if there is no player on this place
	public virtual int GetPlayerIndexOnLineNum(int idxLine)
	{
		// Uses the same ordering as UpdatePlayers: it counts the local player first, then the
		// others, and returns the game-list index of the player on the given row.
		int i;
			
		int idx = 0;
		
		if (!MultiplayerGame.instance)
			return -1;

		for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
		if (MultiplayerGame.instance.GetPlayers()[i].networkNum == MultiplayerGame.instance.LocalPlayerNum())
		{
			if (idx == idxLine)
				return i;
				
			idx++;
		}
			
		for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
		if (MultiplayerGame.instance.GetPlayers()[i].networkNum != MultiplayerGame.instance.LocalPlayerNum())
		{
			if (idx == idxLine)
				return i;
				
			idx++;
		}
			
		return -1;
	}

	public virtual void OnGameChangedPlayers()
	{
		// Ignored while the screen is inactive, since OnEnable rebuilds the rows when the screen
		// is shown.
		if (!gameObject.activeSelf)
			return;
	
		UpdatePlayers();
	}

	public virtual void OnClickTeamA(int lineIdx)
	{
		OnSetTeam(lineIdx, MultiplayerTeam.TeamB);
	}

	public virtual void OnClickTeamB(int lineIdx)
	{
		OnSetTeam(lineIdx, MultiplayerTeam.TeamA);
	}
	
	public virtual void OnSetTeam(int lineIdx, MultiplayerTeam team)
	{
		// Under the UpdatePlayers ordering, row 0 holds the local player. When that player is
		// already ready, the checkbox blinks as a hint instead of changing the team.
		if (lineIdx == 0)
		{
			// set your team. Can be set only when you are not ready.
			if (MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerReady())
				readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", notReadyBlinkTime);
			else if (MultiplayerGame.instance)
				MultiplayerGame.instance.SetLocalPlayerTeam(team);
		}
		else
		{
			// Other rows can be reassigned only by the server, and only when the row maps to a
			// player.
			if (!MultiplayerGame.instance || (!MultiplayerGame.instance.IsServer()))
				return;
		
			int idx = GetPlayerIndexOnLineNum(lineIdx);
		
			if (idx < 0)
				return;
			
			MultiplayerGame.instance.SetPlayerTeam(MultiplayerGame.instance.GetPlayers()[idx].networkNum, team);
		}
	}
	
	public virtual void OnBack()
	{
		session.OnBackFromManualLaunchSessionScreen();
	}
	
	public virtual void OnReady()
	{
		// Sends the checkbox's current state as the local player's ready flag.
		if (MultiplayerGame.instance)
			MultiplayerGame.instance.SetLocalPlayerReady(readyCheckbox.isChecked);
	}
	
	public virtual void OnStart()
	{
		int i;
		int idx = 0;
		
		// Starting needs every player to be ready. Otherwise the checkbox blinks, and each unready
		// player's row blinks, found with the same two-pass row order.
		if (!MultiplayerGame.instance || (!MultiplayerGame.instance.AreAllPlayersReady()))
		{
			readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", notReadyBlinkTime);
			
			if (MultiplayerGame.instance)
			{
				for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
				if (MultiplayerGame.instance.GetPlayers()[i].networkNum == MultiplayerGame.instance.LocalPlayerNum())
				{
					if (!MultiplayerGame.instance.GetPlayers()[i].isReady)
						playersTexts[idx].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
					
					idx++;
				}
					
				for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
				if (MultiplayerGame.instance.GetPlayers()[i].networkNum != MultiplayerGame.instance.LocalPlayerNum())
				{
					if (!MultiplayerGame.instance.GetPlayers()[i].isReady)
						playersTexts[idx].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
					
					idx++;
				}
			}
			
			return;
		}
		
		// check if we can start game with set teams and not just one player
		if (!noTeamsMode && MultiplayerGame.instance.GetPlayers().Count > 1)
		{
			// With teams in play and more than one player, an empty team blocks the start, and
			// each row's current team button blinks.
			if (MultiplayerGame.instance.CountPlayersInTeam(MultiplayerTeam.TeamA) == 0
			|| MultiplayerGame.instance.CountPlayersInTeam(MultiplayerTeam.TeamB) == 0)
			{
				if (MultiplayerGame.instance)
				{
					for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
					if (MultiplayerGame.instance.GetPlayers()[i].networkNum == MultiplayerGame.instance.LocalPlayerNum())
					{
						if (MultiplayerGame.instance.GetPlayers()[i].team == MultiplayerTeam.TeamA)
							playersTeamAButtons[idx].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
						else
							playersTeamBButtons[idx].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
							
						idx++;
					}
						
					for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
					if (MultiplayerGame.instance.GetPlayers()[i].networkNum != MultiplayerGame.instance.LocalPlayerNum())
					{
						if (MultiplayerGame.instance.GetPlayers()[i].team == MultiplayerTeam.TeamA)
							playersTeamAButtons[idx].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
						else
							playersTeamBButtons[idx].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
							
						idx++;
					}
				}
				
				return;
			}
		}
		
		// Reached only when all players are ready and, in team mode with several players, both
		// teams have at least one member.
		MultiplayerGame.instance.StartGame();
	}
} // class MultiplayerManualLaunchSessionScreen
