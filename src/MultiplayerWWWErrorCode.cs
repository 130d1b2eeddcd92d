using UnityEngine;

/// <summary>
/// Multiplayer www error code.
/// </summary>
[System.Serializable]
public enum MultiplayerWWWErrorCode {
	CloudSaveNotInitialized,
	CloudSaveNotLoggedIn,
	ErrorConnectingServer,
}
