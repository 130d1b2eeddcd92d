/*
 * Serializable link from one town id to one treasure island id.
 */
using UnityEngine;

[System.Serializable]
public class PairTownTreasureIsland
{
	public int townId;
	public int treasureIslandId;
}
