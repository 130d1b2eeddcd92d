using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// State of one player in a match: identity, team and party, chosen ships, the shared random
/// generator state and the outcome flags.
/// </summary>
[System.Serializable]
public class MultiplayerPlayer
{
	public int networkNum = -1;
	public string name = string.Empty;
	public uint accountUID;
	public eParty party = eParty.netPlayer1;
	public MultiplayerTeam team = MultiplayerTeam.TeamA;
	public List<MultiplayerShipInfo> selectedShips = new List<MultiplayerShipInfo>();
	public bool isReady;

	// Random generator state (holdRand * 214013 + 2531011), restored from initHoldRand on a revenge restart.
	public uint holdRand;
	public uint initHoldRand;

	public int startingLevel;
	public int controlledShipMultiplayerID = -1;
	public int lastPlayerPositionPacketNum;
	public int lastAIPositionPacketNum;

	public bool lostShips;
	public bool defeat;
	public bool victory;
	public bool isDetectedCheating;
	public bool requestingRevenge;
	public bool readyStartRevenge;
}
