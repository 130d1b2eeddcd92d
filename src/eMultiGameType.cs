/*
 * The two multiplayer game modes: PvP and PvE.
 */
using UnityEngine;

[System.Serializable]
public enum eMultiGameType
{
	eMultiGameTypePvP,
	eMultiGameTypePvE
}
