/*
 * Network message identifiers; numbering starts at 1, so each later member is one higher, e.g.
 * eMsg_LoadLevel equals 3.
 */
using UnityEngine;

[System.Serializable]
public enum NetMessage{
	/// <summary>
	/// Starting at 1 means the default value 0 matches no message.
	/// </summary>
	eMsg_SetPlayerInfo = 1,
	eMsg_SetGameConfig,
	eMsg_LoadLevel,
	eMsg_OnSetControlledShip,
	eMsg_OnRemovedPlayer,
	eMsg_SetPlayerStartingLevel,
	eMsg_SetPlayerEventsPacket,
	eMsg_SetPlayerPositionsPacket,
	eMsg_SetPlayerLostShips,
	eMsg_SetPlayerDefeat,
	eMsg_SetPlayerVictory,
	eMsg_SetThrowBarrel,
	eMsg_SetDestroyedShip,
	eMsg_SetDestroyedBarrelTrap,
	eMsg_SetUsesRum,
	eMsg_MoveMortar,
	eMsg_SetDealtDamage,
	eMsg_Chat,
	eMsg_CheckCheatingValues,
	eMsg_DetectedCheatingPlayer,
	eMsg_UsedRepair,
	eMsg_RequestingRevenge,
	eMsg_PrepareStartRevenge,
	eMsg_ReadyStartRevenge,
}
