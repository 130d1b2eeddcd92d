/*
 * Match messages get their short packet ids here, each one a cast of a single NetMessage member.
 * Because they are compile-time constants, they can be used as case labels when a switch reads a
 * received id. A NetMessage value outside the short range would stop the build instead of
 * wrapping.
 */
using UnityEngine;

/// <summary>
/// Packet type ids of a match, taken from the NetMessage enum; all peers must use the same values.
/// </summary>
public static class MultiplayerPacketType
{
	public const short PlayerInfo = (short)NetMessage.eMsg_SetPlayerInfo;
	public const short GameConfig = (short)NetMessage.eMsg_SetGameConfig;
	public const short LoadLevel = (short)NetMessage.eMsg_LoadLevel;
	public const short OnSetControlledShip = (short)NetMessage.eMsg_OnSetControlledShip;
	public const short OnRemovedPlayer = (short)NetMessage.eMsg_OnRemovedPlayer;
	public const short PlayerStartingLevel = (short)NetMessage.eMsg_SetPlayerStartingLevel;
	public const short PlayerEventsPacket = (short)NetMessage.eMsg_SetPlayerEventsPacket;
	public const short PlayerPositionsPacket = (short)NetMessage.eMsg_SetPlayerPositionsPacket;
	public const short PlayerLostShips = (short)NetMessage.eMsg_SetPlayerLostShips;
	public const short PlayerDefeat = (short)NetMessage.eMsg_SetPlayerDefeat;
	public const short PlayerVictory = (short)NetMessage.eMsg_SetPlayerVictory;
	public const short ThrowBarrel = (short)NetMessage.eMsg_SetThrowBarrel;
	/// <summary>
	/// Some names differ from their enum member: DestroyShip, DestroyBarrelTrap and Rum map to
	/// eMsg_SetDestroyedShip, eMsg_SetDestroyedBarrelTrap and eMsg_SetUsesRum, so search by the
	/// enum member.
	/// </summary>
	public const short DestroyShip = (short)NetMessage.eMsg_SetDestroyedShip;
	public const short DestroyBarrelTrap = (short)NetMessage.eMsg_SetDestroyedBarrelTrap;
	public const short Rum = (short)NetMessage.eMsg_SetUsesRum;
	public const short MoveMortar = (short)NetMessage.eMsg_MoveMortar;
	public const short DealtDamage = (short)NetMessage.eMsg_SetDealtDamage;
	public const short Chat = (short)NetMessage.eMsg_Chat;
	public const short CheckCheatingValues = (short)NetMessage.eMsg_CheckCheatingValues;
	public const short DetectedCheatingPlayer = (short)NetMessage.eMsg_DetectedCheatingPlayer;
	public const short UsedRepair = (short)NetMessage.eMsg_UsedRepair;
	public const short RequestingRevenge = (short)NetMessage.eMsg_RequestingRevenge;
	public const short PrepareStartRevenge = (short)NetMessage.eMsg_PrepareStartRevenge;
	public const short ReadyStartRevenge = (short)NetMessage.eMsg_ReadyStartRevenge;
}
