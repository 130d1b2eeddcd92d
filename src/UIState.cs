/*
 * Each value selects one network UI screen or message. The values are stored as integers, so
 * inserting a member shifts every later one.
 */
using UnityEngine;

/// <summary>
/// Describes state of the network UI.
/// </summary>
[System.Serializable]
public enum UIState{
	failedInfo,
	failedInfoRegisterServer,
	failedInfoInvalidMasterServerVersion,
	infoLanFoundFilteredSession,
	infoChangePlayerName,
	waitingForSessionsListInfo,
	joiningToSession,
	startScreen,
	playerScoreScreen,
	leaderboardsScreen,
	settingsScreen,
	startGameScreen,
	waitForQuickStartScreen,
	manualLaunchSessionScreen,
	manualSessionsListScreen,
	globalChat,
}
