using UnityEngine;

/// <summary>
/// A ship taken into a match: its type, its index among the owner's available ships, its uid and
/// its save string.
/// </summary>
[System.Serializable]
public class MultiplayerShipInfo
{
	public eShipType type;
	public int localIndex;
	public int uid;
	public string save = string.Empty;

	public virtual void Copy(MultiplayerShipInfo other)
	{
		type = other.type;
		localIndex = other.localIndex;
		uid = other.uid;
		save = other.save;
	}
}
