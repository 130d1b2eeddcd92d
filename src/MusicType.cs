/*
 * Music categories the game can play: menu, exploration, battle and home.
 */
using UnityEngine;

[System.Serializable]
public enum MusicType
{
	menu,
	exploration,
	battle,
	home,
}
