/*
 * Kinds of map location; @base escapes the C# keyword base.
 */
using UnityEngine;

[System.Serializable]
public enum eLoc {
	mission,
	town,
	@base,
	multiplayer,
	treasureIsland
}
