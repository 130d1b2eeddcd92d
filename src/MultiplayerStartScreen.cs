/*
 * Forwards each start-screen button press to the shared MultiplayerSession, which handles moving
 * between screens. Back runs as a coroutine because the session returns an enumerator for it.
 */
using UnityEngine;

public class MultiplayerStartScreen : MonoBehaviour {
	public MultiplayerSession session;
	
	void Start () {
	}

	public void OnBack(){
		StartCoroutine(session.OnBackFromStartScreen());
	}

	public void OnQuickPlayGame(){
		session.OnQuickPlayGameFromStartScreen();
	}

	public void OnCreateSession(){
		session.OnCreateSessionFromStartScreen();
	}
	
	public void OnJoinSession(){
		session.OnJoinSessionFromStartScreen();
	}

	public void OnShowPlayerScore(){
		session.OnShowPlayerScoreScreen();
	}

	public void OnShowLeaderboards(){
		session.OnShowLeaderboardsScreen();
	}

	public void OnShowSettings(){
		session.OnShowSettingsScreen();
	}

	public void OnOpenGlobalChat(){
		session.OnOpenGlobalChat();
	}
}
