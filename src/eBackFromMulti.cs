/*
 * Outcomes of leaving multiplayer, including a victory that grants no reward.
 */
using UnityEngine;

[System.Serializable]
public enum eBackFromMulti
{
	Victory,
	Defeat,
	Disconnected,
	Exit,
	BackFromSessionMenu,
	VictoryWithoutAnyReward,
}
