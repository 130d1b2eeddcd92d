/*
 * Stages of a multiplayer session, from idle through searching, creating or joining, to
 * restarting.
 */
using UnityEngine;

[System.Serializable]
public enum SessionState{
	nothing,
	searchingLanSession,
	waitingForSessionsListFromMaster,
	creatingSession,
	createdSession,
	joiningToSession,
	joinedSession,
	restarting
}
