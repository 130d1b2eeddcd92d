/*
 * Identifies which of two multiplayer teams a player belongs to.
 */
using UnityEngine;

[System.Serializable]
public enum MultiplayerTeam {
	TeamA,
	TeamB,
}
