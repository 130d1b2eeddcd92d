using UnityEngine;

/// <summary>
/// Settings of a match (sent in the GameConfig packet) and the local player's name and ship.
/// </summary>
[System.Serializable]
public class MultiplayerGameConfig
{
	public int hour;
	public bool allowStorm;
	public int map;
	public int playersCount;
	public eMultiGameType gameType;
	public bool onlyLANSession;
	public string localPlayerName = string.Empty;
	public MultiplayerShipInfo localPlayerShip;

	public virtual void Copy(MultiplayerGameConfig other)
	{
		hour = other.hour;
		allowStorm = other.allowStorm;
		map = other.map;
		playersCount = other.playersCount;
		gameType = other.gameType;
		onlyLANSession = other.onlyLANSession;
		localPlayerName = other.localPlayerName;
		if (other.localPlayerShip == null)
			localPlayerShip = null;
		else
		{
			localPlayerShip = new MultiplayerShipInfo();
			localPlayerShip.Copy(other.localPlayerShip);
		}
	}
}
