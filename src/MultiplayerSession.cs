/*
 * Drives the multiplayer menu scene: one component tracks which menu screen is shown (UIState) and
 * where the network session stands (SessionState), and moves both as button handlers and HomeNet
 * networking events arrive. Quick play asks the master server, or LAN discovery, for hosts and
 * joins the first one whose custom parameters match the local config; if none matches, it creates
 * its own session. Manual play lists hosts and lets the player pick one after choosing a ship in
 * the allowed tier range. Switching to another host goes through the restarting state: StopNetwork
 * shuts networking down, then Update, once Networking.Instance is gone, joins the saved host index
 * or starts a fresh search. Once a session exists, a MultiplayerGame is spawned from the prefab,
 * and player changes come back through OnGameChangedPlayers into the ready and auto-start logic in
 * Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HomeNet;
using Crosstales.BadWord;

public class MultiplayerSession : MonoBehaviour
{
	/// <summary>
	/// Every screen reference in this group is toggled by ShowScreen, which keeps at most one of
	/// them active at a time.
	/// </summary>
	public MultiplayerInfoScreen infoScreen;
	public MultiplayerStartScreen startScreen;
	public MultiplayerPlayerScoreScreen playerScoreScreen;
	public MultiplayerLeaderboardsScreen leaderboardsScreen;
	public MultiplayerSettingsScreen settingsScreen;
	public MultiplayerStartGameScreen startGameScreen;
	public MultiplayerWaitForQuickStartScreen waitForQuickStartScreen;
	public MultiplayerManualLaunchSessionScreen manualLaunchSessionScreen;
	public MultiplayerManualSessionsListScreen manualSessionsListScreen;
	public Ship_UI_Ships selectShipsScreen;
	public Ship_UI_Shop shopWindow;
	public MultiplayerGlobalChat globalChat;

	public GameObject multiplayerGamePrefab;

	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject. OnDestroy clears it only
	/// while it still points at this component.
	/// </summary>
	[System.NonSerialized]
	public static MultiplayerSession instance;

	/// <summary>
	/// currUIState decides where the info screen's back button leads and whether master-server
	/// errors are shown. currSessionState gates which networking events act at all.
	/// </summary>
	protected UIState currUIState = UIState.startScreen;
	protected SessionState currSessionState = SessionState.nothing;
	/// <summary>
	/// Set by SwitchToStartGameScreen; cleared when a manual list is requested or a manual host is
	/// picked.
	/// </summary>
	protected bool isCurrQuickStartGameMode;
	/// <summary>
	/// Null means no session has arrived since the last reset. Update uses that, together with
	/// isGettingHostsFromMaster, to decide when to show the manual list. In quick mode the list
	/// holds fallback hosts to try after a failed join.
	/// </summary>
	protected List<NetSessionInfo> listHostsFromMaster;
	protected bool haveMoreHostsFromMaster;
	/// <summary>
	/// True while a master-server request is outstanding. Event_finishedReceiveMasterServerSessions
	/// clears it.
	/// </summary>
	protected bool isGettingHostsFromMaster;
	
	protected MultiplayerGameConfig gameConfig;
	protected NetSession session;
	
	protected bool applicationIsQuiting;
	
	/// <summary>
	/// changedPlayers is set by OnGameChangedPlayers and consumed once in the next Update.
	/// startDelayedTime is the Time.time at which a quick-start launch is rechecked; 0 means no
	/// launch is pending.
	/// </summary>
	protected bool changedPlayers;
	protected float startDelayedTime;
	
	/// <summary>
	/// Index into listHostsFromMaster to join when restarting finishes, or after a ship is chosen
	/// for a specific host.
	/// </summary>
	protected int joinSessionAfterRestartingIdx;
	
	/// <summary>
	/// -1 means the ship screen was opened without a tier limit, and selections go to
	/// startGameScreen. A value of 0 or more means a ship is being chosen to join a specific host,
	/// and selections are written into gameConfig instead.
	/// </summary>
	protected int selectShipsTierMin = -1;
	protected int selectShipsTierMax = -1;
	protected bool selectedShipInShipsScreen;

	/// <summary>
	/// These flags are static so they survive the scene load back from a match. Start reads and
	/// clears them once.
	/// </summary>
	[System.NonSerialized]
	protected static bool isComingBackFromMultiplayerMission;
	[System.NonSerialized]
	protected static bool isComingBackFromQuickStartGameMode;
	
	/// <summary>
	/// Called before returning to this scene. Start then opens either the start game screen in
	/// quick mode or the start screen, in both cases without stopping the network.
	/// </summary>
	public static void SetIsComingBackFromMultiplayerMission(bool quickStartGameMode)
	{
		isComingBackFromMultiplayerMission = true;
		isComingBackFromQuickStartGameMode = quickStartGameMode;
	}

	/// <summary>
	/// Keeps the first instance only, so static callers always reach a single session manager.
	/// </summary>
	public void Awake()
	{
		if (instance == null)
			instance = this;
		else
			GameObject.Destroy(gameObject);
	}

	/// <summary>
	/// HomeNet is configured before anything else runs. A player returning from a mission skips the
	/// player-name check; otherwise an empty name shows the infoChangePlayerName message, whose
	/// back button opens settings.
	/// </summary>
	public void Start()
	{
		MultiplayerConfig.SetupHomeNetConfig();

		if (isComingBackFromMultiplayerMission)
		{
			isComingBackFromMultiplayerMission = false;
			if(isComingBackFromQuickStartGameMode)
				SwitchToStartGameScreen(true, false);
			else
				SwitchToStartScreen(false);
		}
		else
		{
			if (CloudSave_UserSession.logged_player_name.Length == 0)
				ShowInfoPlayerNameMessage(Trl.Get("tNetInfoDefinePlayerName"));
			else
				SwitchToStartScreen(false);
		}

		// Lets Update keep running while the window is unfocused. OnDestroy resets this when no
		// MultiplayerGame outlives the scene.
		Application.runInBackground = true;
	}

	/// <summary>
	/// Makes StopNetwork destroy Networking directly instead of going through
	/// MultiplayerGame.ShutdownNetwork.
	/// </summary>
	public void OnApplicationQuit()
	{
		applicationIsQuiting = true;
	}

	/// <summary>
	/// When a MultiplayerGame still exists, the network stays up for the match, so only this
	/// component's handlers are removed. Otherwise the network is fully stopped.
	/// </summary>
	public void OnDestroy()
	{
		if(instance == this)
			instance = null;

		if (MultiplayerGame.instance == null)
		{
			StopNetwork(true);
			Application.runInBackground = false;
		}
		// Workaround, StopNetwork() unregister events and when Next Multiplayer game from MultiplayerGameEnded screen then not receive events from network.
		else if(HomeNet.Networking.Instance != null)
			UnregisterEvents();
	}

	public void StopNetwork()
	{
		StopNetwork(false);
	}

	/// <summary>
	/// The host-list fields are reset before the null check, so they are cleared even when no
	/// Networking instance exists.
	/// </summary>
	public void StopNetwork(bool fromDestroy)
	{
		listHostsFromMaster = null;
		haveMoreHostsFromMaster = false;
		isGettingHostsFromMaster = true;

		if (HomeNet.Networking.Instance == null)
			return;

		if (applicationIsQuiting)
		{
			HomeNet.Networking.Instance.Destroy();
		}
		else
		{
			// CreateSession and Event_joinSessionCompleted remove the customLog handler. It is
			// added again here so that log output during shutdown reaches DevConsole again.
			if(!fromDestroy && MultiplayerGame.instance != null)
				HomeNet.Networking.Instance.customLog += Event_customLog;

			MultiplayerGame.ShutdownNetwork();
		}
	}

	public void OnRestartingRevenge()
	{
	}

	public NetSession GetNetSession()
	{
		return session;
	}

	public MultiplayerGameConfig GetGameConfig()
	{
		return gameConfig;
	}

	public SessionState GetCurrentSessionState()
	{
		return currSessionState;
	}

	public bool IsCurrQuickStartGameMode()
	{
		return isCurrQuickStartGameMode;
	}

	// Update is called once per frame
	public void Update ()
	{
		// Restarting waits until Networking.Instance is null, meaning the previous shutdown has
		// finished, before creating networking again.
		if (currSessionState == SessionState.restarting && HomeNet.Networking.Instance == null)
		{
			if (listHostsFromMaster != null && listHostsFromMaster.Count > 0)
			{
				// An out-of-range saved index falls back to the first host.
				if (joinSessionAfterRestartingIdx < 0 || joinSessionAfterRestartingIdx >= listHostsFromMaster.Count)
					joinSessionAfterRestartingIdx = 0;
				NetSessionInfo sessionInfo = listHostsFromMaster[joinSessionAfterRestartingIdx];
				// In quick mode the host being tried is removed, so a later failure moves on to
				// the next one. Example: with hosts [A,B,C] and index 1, B is joined and the list
				// becomes [A,C].
				if(isCurrQuickStartGameMode)
					listHostsFromMaster.RemoveAt(joinSessionAfterRestartingIdx);
				JoinToSession(sessionInfo);
			}
			else
			{
				// With no fallback hosts left, the whole quick-start search is repeated using the
				// current config.
				StartGame(gameConfig);
			}
		}

		if (currSessionState == SessionState.waitingForSessionsListFromMaster)
		{
			// The manual list opens once any host has arrived or the request has finished. The
			// state becomes nothing, so this runs only once.
			if(listHostsFromMaster != null || isGettingHostsFromMaster == false)
				ShowScreen(manualSessionsListScreen, UIState.manualSessionsListScreen, SessionState.nothing);
		}

		if (changedPlayers)
		{
			changedPlayers = false;
			// The auto-ready logic runs only for a connected session whose local player is not
			// ready yet.
			if (session != null && session.IsConnected() && MultiplayerGame.instance != null &&
			    !MultiplayerGame.instance.IsLocalPlayerReady())
			{
				if (isCurrQuickStartGameMode)
				{
					// Auto ready player after selected ship, not server player
					if(MultiplayerGame.instance.IsServer())
						MultiplayerGame.instance.SetLocalPlayerReady(true);
					else
					{
						// A client readies itself only after the server player has at least one
						// selected ship. The server player is found by matching networkNum to the
						// session's server player ID; -1, used when there is no server player,
						// matches nobody.
						bool isReady = false;
						short serverNetNum = -1;
						if(session.GetServerPlayer() != null)
							serverNetNum = session.GetServerPlayer().GetPlayerID();

						for (int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
						{
							if (MultiplayerGame.instance.GetPlayers()[i].networkNum == serverNetNum)
							{
								if (MultiplayerGame.instance.GetPlayers()[i].selectedShips.Count > 0)
								{
									isReady = true;
									break;
								}
							}
						}

						if (isReady)
							MultiplayerGame.instance.SetLocalPlayerReady(true);
					}
				}
			}

			// In quick mode, a server whose players are all ready schedules the start one second
			// later. Any other player change cancels a pending start.
			if (MultiplayerGame.instance.IsServer() && AreAllPlayersReadyToStart() && isCurrQuickStartGameMode)
				startDelayedTime = Time.time + 1;
			else
				startDelayedTime = 0;
		}

		// Readiness is checked again when the delay expires, because players may have left or
		// changed in between; if not ready, only the wait screen is refreshed.
		if (startDelayedTime > 0 && Time.time > startDelayedTime && isCurrQuickStartGameMode)
		{
			startDelayedTime = 0;
			if (MultiplayerGame.instance != null && AreAllPlayersReadyToStart())
				MultiplayerGame.instance.StartGame();
			else
				waitForQuickStartScreen.UpdateInfo();
		}
	}

	/// <summary>
	/// Returns true only when the player count equals gameConfig.playersCount exactly and every
	/// player is ready with at least one ship selected. Example: playersCount 4 with three players
	/// joined returns false.
	/// </summary>
	public bool AreAllPlayersReadyToStart()
	{
		if (MultiplayerGame.instance == null)
			return false;
		
		if (MultiplayerGame.instance.GetPlayers().Count != gameConfig.playersCount)
			return false;

		for (int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; ++i)
		{
			if(MultiplayerGame.instance.GetPlayers()[i].isReady == false || MultiplayerGame.instance.GetPlayers()[i].selectedShips.Count == 0)
				return false;
		}

		return true;
	}

	public void CreateNetworking()
	{
		// Handlers are registered only when CreateInstance returns true. StartGame, CreateSession
		// and JoinToSession each call this, and handlers are added again only in that case.
		if (HomeNet.Networking.CreateInstance(true))
		{
			RegisterEvents();
		}
	}

	private void RegisterEvents()
	{
		HomeNet.Networking.Instance.destroyingNetworking += Event_destroyingNetworking;
		HomeNet.Networking.Instance.destroyedNetworking += Event_destroyedNetworking;
		HomeNet.Networking.Instance.destroyedSession += Event_destroyedSession;
		HomeNet.Networking.Instance.customLog += Event_customLog;
		HomeNet.Networking.Instance.joinSessionCompleted += Event_joinSessionCompleted;
		HomeNet.Networking.Instance.failedRegisterSessionInMasterServer += Event_failedRegisterSessionInMasterServer;
		HomeNet.Networking.Instance.masterServerInvalidProtocolVersion += Event_masterServerInvalidProtocolVersion;
		HomeNet.Networking.Instance.receivedMasterServerSession += Event_receivedMasterServerSession;
		HomeNet.Networking.Instance.finishedReceiveMasterServerSessions += Event_finishedReceiveMasterServerSessions;
		HomeNet.Networking.Instance.lanDiscoveryFound += Event_lanDiscoveryFound;
		HomeNet.Networking.Instance.lanDiscoveryTimeout += Event_lanDiscoveryTimeout;
	}

	/// <summary>
	/// Also called from OnDestroy when the network outlives this component, so that it no longer
	/// calls into a destroyed object.
	/// </summary>
	private void UnregisterEvents()
	{
		HomeNet.Networking.Instance.destroyingNetworking -= Event_destroyingNetworking;
		HomeNet.Networking.Instance.destroyedNetworking -= Event_destroyedNetworking;
		HomeNet.Networking.Instance.destroyedSession -= Event_destroyedSession;
		HomeNet.Networking.Instance.customLog -= Event_customLog;
		HomeNet.Networking.Instance.joinSessionCompleted -= Event_joinSessionCompleted;
		HomeNet.Networking.Instance.playerJoined -= Event_playerJoined;
		HomeNet.Networking.Instance.failedRegisterSessionInMasterServer -= Event_failedRegisterSessionInMasterServer;
		HomeNet.Networking.Instance.masterServerInvalidProtocolVersion -= Event_masterServerInvalidProtocolVersion;
		HomeNet.Networking.Instance.receivedMasterServerSession -= Event_receivedMasterServerSession;
		HomeNet.Networking.Instance.finishedReceiveMasterServerSessions -= Event_finishedReceiveMasterServerSessions;
		HomeNet.Networking.Instance.lanDiscoveryFound -= Event_lanDiscoveryFound;
		HomeNet.Networking.Instance.lanDiscoveryTimeout -= Event_lanDiscoveryTimeout;
	}

	private void Event_destroyingNetworking()
	{
		DevConsole.Log("Net: Session received Event_destroyingNetworking");
	}

	private void Event_destroyedNetworking()
	{
		DevConsole.Log("Net: Session received Event_destroyedNetworking");
	}

	/// <summary>
	/// The session field is cleared for every cause, even when the destroyed session is not the one
	/// stored here.
	/// </summary>
	public void Event_destroyedSession(NetSession destroyedSession, SessionDestroyCause cause)
	{
		DevConsole.Log("Net: Session received Event_destroyedSession cause=" + cause);
		
		if (destroyedSession != session)
			UnityEngine.Debug.LogError("Net: Session (destroyedSession != session)");
		
		session = null;
		
		if (isCurrQuickStartGameMode)
		{
			switch (cause)
			{
				// In quick mode these four causes move on to the first fallback host. With none
				// left, the network is shut down and the host list is nulled, so Update calls
				// StartGame for a new search once shutdown finishes. Other causes are ignored in
				// quick mode.
				case SessionDestroyCause.failed_connection:
				case SessionDestroyCause.kick_out:
				case SessionDestroyCause.lost_connection:
				case SessionDestroyCause.max_players_count:
					if (listHostsFromMaster != null && listHostsFromMaster.Count > 0)
					{
						OnRestartAndJoinOtherSession(0, false);
					}
					else
					{
						StopNetwork();
						joinSessionAfterRestartingIdx = 0;
						currSessionState = SessionState.restarting;
					}
					waitForQuickStartScreen.UpdateInfo();
					break;
			}
		}
		else // change to info screen
		{
			switch (cause)
			{
				case SessionDestroyCause.user_call:
					break;
				case SessionDestroyCause.user_exit_game:
					break;
				case SessionDestroyCause.unknown:
					break;
				case SessionDestroyCause.failed_connection:
					// In manual mode, errors appear only for the matching phase: connection
					// failure or kick while joining, and lost connection or a full host once
					// joined.
					if (currSessionState == SessionState.joiningToSession)
					{
						StopNetwork();
						SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedConnectToHost"),
							SessionState.nothing);
					}
					break;
				case SessionDestroyCause.kick_out:
					if (currSessionState == SessionState.joiningToSession)
					{
						StopNetwork();
						SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedConnectToFullHost"),
							SessionState.nothing);
					}
					break;
				case SessionDestroyCause.lost_connection:
				case SessionDestroyCause.max_players_count:
					if (currSessionState == SessionState.joinedSession)
					{
						StopNetwork();
						SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetDisconnectedFromServer"),
							SessionState.nothing);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Acts only while joining. The customLog handler is removed so that network log lines are no
	/// longer forwarded during the match.
	/// </summary>
	private void Event_joinSessionCompleted(NetSession session)
	{
		DevConsole.Log("Net: Session received Event_joinSessionCompleted");

		if (currSessionState == SessionState.joiningToSession)
		{
			HomeNet.Networking.Instance.customLog -= Event_customLog;

			GameObject o = (GameObject) Instantiate(multiplayerGamePrefab, Vector3.zero, Quaternion.identity);
			((MultiplayerGame)o.GetComponent(typeof(MultiplayerGame))).Init(gameConfig, isCurrQuickStartGameMode);

			currSessionState = SessionState.joinedSession;

			// Quick mode stays on the wait screen; manual mode goes to the launch screen.
			if (!isCurrQuickStartGameMode)
				ShowScreen(manualLaunchSessionScreen, UIState.manualLaunchSessionScreen);
		}
	}
		
	/// <summary>
	/// The ships screen can still be open after a join triggered by restarting; in that case the
	/// wait screen is brought back.
	/// </summary>
	private void Event_playerJoined(NetSession session, short playerID)
	{
		DevConsole.Log("Net Session received Event_playerJoined playerID=" + playerID);

		// shipsScreen can be visible from join restarting - restore wait screen
		if (selectShipsScreen.gameObject.activeSelf)
			ShowScreen(waitForQuickStartScreen);
		else if(isCurrQuickStartGameMode)
			waitForQuickStartScreen.UpdateInfo();
	}
	
	private void Event_failedRegisterSessionInMasterServer(NetSession session)
	{
		DevConsole.Log("Net: Session received Event_failedRegisterSessionInMasterServer");
		
		// Shown only on the wait or launch screen. The failedInfoRegisterServer state makes the
		// back button return to the start game screen in quick mode, or to the start screen
		// otherwise.
		if(currUIState == UIState.waitForQuickStartScreen || currUIState == UIState.manualLaunchSessionScreen)
			SwitchToInfoScreen(UIState.failedInfoRegisterServer, Trl.Get("tNetErrorFailedServerConnectToMasterServer"), SessionState.nothing);
	}

	private void Event_masterServerInvalidProtocolVersion(NetSession session, int versionDiff)
	{
		DevConsole.Log("Net: Session received Event_failedRegisterSessionInMasterServer versionDiff=" + versionDiff);

		if (currUIState == UIState.waitForQuickStartScreen || currUIState == UIState.manualLaunchSessionScreen)
		{
			// The wording depends on whether the local side is the server. A positive versionDiff
			// selects the newer-version message; zero or negative selects the older one.
			if (session.IsServer())
			{
				if(versionDiff > 0)
					SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionServerMasterServerHaveNewerVersion"), SessionState.nothing);
				else
					SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionServerMasterServerHaveOlderVersion"), SessionState.nothing);
			}
			else
			{
				if(versionDiff > 0)
					SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionClientMasterServerHaveNewerVersion"), SessionState.nothing);
				else
					SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionClientMasterServerHaveOlderVersion"), SessionState.nothing);
			}
		}
	}

	private void Event_customLog(DebugLevel level, string log)
	{
		// Forwards network log lines only while DevConsole is logging, and only for levels ordered
		// at or below DEBUG_3.
		if (DevConsole.IsLogging() && level <= DebugLevel.DEBUG_3)
			DevConsole.Log(log);
	}

	private void Event_receivedMasterServerSession(NetSessionInfo session)
	{
		DevConsole.Log("Net: Session received Event_receivedMasterServerSession");
		
		// Banned sessions are dropped before they are stored.
		if(IsSessionBannedFromJoin(session))
			return;
		
		if (listHostsFromMaster == null)
			listHostsFromMaster = new List<NetSessionInfo>();
		// Every accepted session is kept, so in quick mode the non-matching ones remain as
		// fallback hosts.
		listHostsFromMaster.Add(session);

		// The first session that passes FilterSession is taken out of the list and joined; any
		// session qualifies when gameConfig is null. JoinToSession switches the state to
		// joiningToSession, so sessions arriving later in the same response are only stored.
		if (isCurrQuickStartGameMode && currSessionState == SessionState.waitingForSessionsListFromMaster)
		{
			if (gameConfig == null || FilterSession(session, GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode)))
			{
				listHostsFromMaster.Remove(session);
				JoinToSession(session);
			}
		}
	}
	
	private void Event_finishedReceiveMasterServerSessions(bool timeout, bool _haveMoreSessions, int _versionDiff)
	{
		DevConsole.Log("Net: Session received Event_finishedReceiveMasterServerSessions timeout=" + timeout + " haveMoreSessions=" + _haveMoreSessions + " versionDiff=" + _versionDiff);

		haveMoreHostsFromMaster = _haveMoreSessions;
		isGettingHostsFromMaster = false;
		
		// In manual mode a timeout shows an error. Otherwise Update opens the list, since
		// isGettingHostsFromMaster is now false.
		if (isCurrQuickStartGameMode == false)
		{
			if(timeout && currSessionState == SessionState.waitingForSessionsListFromMaster)
				SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedClientConnectToMasterServer"));
		}
		
		// In quick mode, reaching the end of the list while still waiting means no host matched,
		// so this player hosts its own session.
		if (isCurrQuickStartGameMode && currSessionState == SessionState.waitingForSessionsListFromMaster)
			CreateSession();
	}

	public void Event_lanDiscoveryFound(NetSessionInfo info)
	{
		// Discovery stops as soon as anything is found, even when the state has moved on. The join
		// itself happens only while still searching.
		Networking.Instance.StopSessionOnLANDiscovery();

		if(currSessionState != SessionState.searchingLanSession)
			return;

		if (info != null)
			JoinToSession(info);
	}

	public void Event_lanDiscoveryTimeout(int invalidGameVersionOnLAN, bool foundFilteredSession)
	{
		if (currSessionState != SessionState.searchingLanSession)
			return;

		// A negative value means the LAN server is older and a positive value means it is newer. A
		// filtered session leads to an info screen whose back button creates this player's own
		// session. Finding nothing creates the session at once.
		if (invalidGameVersionOnLAN < 0)
			SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetFoundLANServerHaveOlderVersion"), SessionState.nothing);
		else if (invalidGameVersionOnLAN > 0)
			SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetFoundLANServerHaveNewerVersion"), SessionState.nothing);
		else if (foundFilteredSession)
			SwitchToInfoScreen(UIState.infoLanFoundFilteredSession, Trl.Get("tNetFoundLANServerDifferentParams"), SessionState.nothing);
		else
			CreateSession();
	}

	/// <summary>
	/// Reads the parameters written by CreateSession: index 2 holds the host's account ID, and
	/// index 3 holds a semicolon-separated list of IDs the host has banned. Example: with "12;40"
	/// at index 3 and a logged account ID of 40, the result is true. Entries that don't parse are
	/// skipped.
	/// </summary>
	public bool IsSessionBannedFromJoin(NetSessionInfo sessionInfo)
	{
		uint accountID = 0;
		
		// Check banned accountIDs
		if (sessionInfo.customParams.Length >= 3 && uint.TryParse(sessionInfo.customParams[2], out accountID) && Player.IsNetBannedPlayerID(accountID))
			return true;
		
		// Check kicked accountIDs
		if (sessionInfo.customParams.Length >= 4)
		{
			string[] banIDs = sessionInfo.customParams[3].Split(";"[0]);
			for (int i = 0; i < banIDs.Length; ++i)
			{
				if (uint.TryParse(banIDs[i], out accountID) && accountID == CloudSave_UserSession.logged_account_id)
					return true;
			}
		}

		return false;
	}

	public bool CanShipBeSelectedToMultiplayer()
	{
		return true;
	}

	public bool IsShipSelected(eShipType type, int localIndex)
	{
		// With a tier limit, the selection is compared against the ship stored in gameConfig;
		// otherwise startGameScreen answers.
		if (selectShipsTierMin >= 0)
		{
			return gameConfig != null && type == gameConfig.localPlayerShip.type && 
				localIndex == gameConfig.localPlayerShip.localIndex;
		}
		else
		{
			return startGameScreen.IsShipSelected(type, localIndex);
		}
	}

	public void SetSelectedShip(bool selected, Manifest m, int idx)
	{
		if(selected)
			selectedShipInShipsScreen = true;

		if (selectShipsTierMin < 0)
		{
			startGameScreen.SetSelectedShip(selected, m, idx);
		}
		else
		{
			// In tier-limited mode only a selection is stored; a deselection leaves the previous
			// ship in place. The type comes from ShipData for the manifest's typeID, and the uid
			// and save string come from the manifest itself.
			if (gameConfig != null)
			{
				if (selected)
				{
					selectedShipInShipsScreen = true;
					gameConfig.localPlayerShip.type = ShipData.Get(m.typeID).type;
					gameConfig.localPlayerShip.localIndex = idx;
					gameConfig.localPlayerShip.uid = m.uid;
					gameConfig.localPlayerShip.save = m.GetSaveString();
				}
			}
		}
	}

	public Manifest GetSelectedShipManifestForShop()
	{
		return startGameScreen.GetSelectedShipManifestForShop();
	}

	public int GetSelectedShipsCount()
	{
		return 1;
	}

	public int GetMaxSelectShipsCount()
	{
		return 1;
	}

	/// <summary>
	/// param is the local string from GetSessionCustomParams, and the host's string is
	/// customParams[1]; both are decoded the same way. A match needs equal player count, equal game
	/// type and a tier gap within the allowed difference. Example: tiers 3 and 5 with an allowed
	/// difference of 1 are rejected. The map is not compared, and sessions with fewer than two
	/// parameters never match.
	/// </summary>
	public bool FilterSession(NetSessionInfo session, object param)
	{
		if (session.customParams == null || session.customParams.Length < 2)
			return false;

		MultiplayerGameConfig hostConfig = GetSessionConfigFromCustomParams(session.customParams[1]);
		MultiplayerGameConfig localConfig = GetSessionConfigFromCustomParams(param as string);
		
		if(hostConfig.playersCount != localConfig.playersCount)
			return false;
		
		if(hostConfig.gameType != localConfig.gameType)
			return false;
		
		int hostTier = ShipData.tier[(int)hostConfig.localPlayerShip.type];
		int localTier = ShipData.tier[(int)localConfig.localPlayerShip.type];
		if (Mathf.Abs(hostTier - localTier) > MultiplayerConfig.shipsTierAllowedDifference)
			return false;
	
		return true;
	}

	public void StartGame(MultiplayerGameConfig _gameConfig)
	{
		// A separate MultiplayerGameConfig is kept here, filled by Copy from the argument.
		gameConfig = new MultiplayerGameConfig();
		gameConfig.Copy(_gameConfig);

		if(isCurrQuickStartGameMode)
		{
			ShowScreen(waitForQuickStartScreen, UIState.waitForQuickStartScreen);
			
			// LAN quick play runs discovery with FilterSession as the filter and the local
			// parameter string as its argument.
			if (gameConfig.onlyLANSession)
			{
				currSessionState = SessionState.searchingLanSession;
				CreateNetworking();
				Networking.Instance.DiscoverSessionOnLAN(new NetLANDiscoveryParams(), FilterSession, GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode));
				waitForQuickStartScreen.UpdateInfo();
			}
			else
			{
				// Online quick play clears the host list and requests up to
				// getMaxSessionsFromMaster sessions, starting from session ID 0.
				listHostsFromMaster = null;
				haveMoreHostsFromMaster = false;
				isGettingHostsFromMaster = true;
				
				currSessionState = SessionState.waitingForSessionsListFromMaster;
				CreateNetworking();
				
				HomeNet.Networking.Instance.GetMasterServerSessions(GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode), 0, (byte)MultiplayerConfig.getMaxSessionsFromMaster);
				DevConsole.Log("Net: StartRequestList from masterServer");
				
				waitForQuickStartScreen.UpdateInfo();
			}
		}
		// Create session
		else
		{
			CreateSession();
		}
	}

	public string GetSessionCustomParams(MultiplayerGameConfig gameConfig, bool quickStart)
	{
		// Produces nine comma-separated fields: ship type, map, players count, game type, ship
		// tier, allowed tier difference, tier mask, a constant 1, and the quick flag (1 or 0).
		// GetSessionConfigFromCustomParams reads the first four back in this order.
		return "" + (int)gameConfig.localPlayerShip.type + "," + gameConfig.map + "," + gameConfig.playersCount + "," + (int)gameConfig.gameType + 
			"," + ShipData.tier[(int)gameConfig.localPlayerShip.type] + "," + MultiplayerConfig.shipsTierAllowedDifference + "," + 
			Player.GetShipsTiersMasksAvailableForMultiplayer() + "," + 1 + "," + (quickStart ? 1 : 0);
	}

	// Server name can't parse commas, and one of important order in this case!
	public string GetSessionManualSearchCustomParams()
	{
		// Uses the same nine-field layout, with -1 in the six fields that describe ship, map,
		// count, type, tier and difference; it ends with the tier mask, 1, and a quick flag of 0.
		return "" + (-1) + "," + (-1) + "," + (-1) + "," + (-1) + "," + (-1) + "," + (-1) + "," + Player.GetShipsTiersMasksAvailableForMultiplayer() + "," + "1" + "," + 0;
	}

	public MultiplayerGameConfig GetSessionConfigFromCustomParams(string _params)
	{
		MultiplayerGameConfig config = new MultiplayerGameConfig();
		config.localPlayerShip = new MultiplayerShipInfo();

		// Null, fewer than four fields, a non-numeric value or an undefined ship type all return a
		// default config with a fresh ship info. Example: "2,5,4,1,..." gives ship type 2, map 5,
		// four players and game type 1. Fields other than these four keep the defaults of a new
		// MultiplayerGameConfig.
		string[] values = _params != null ? _params.Split(","[0]) : new string[0];
		if (values.Length < 4)
		{
			UnityEngine.Debug.LogError("Net: GetSessionConfigFromCustomParams - not enough params");
			return config;
		}

		int shipType, map, playersCount, gameType;
		if (!int.TryParse(values[0], out shipType) || !int.TryParse(values[1], out map) ||
			!int.TryParse(values[2], out playersCount) || !int.TryParse(values[3], out gameType) ||
			!System.Enum.IsDefined(typeof(eShipType), shipType))
		{
			UnityEngine.Debug.LogError("Net: GetSessionConfigFromCustomParams - invalid params");
			return config;
		}

		// Parse all current config params! Filter uses it!
		config.localPlayerShip.type = (eShipType)shipType;
		config.map = map;
		config.playersCount = playersCount;
		config.gameType = (eMultiGameType)gameType;
		return config;
	}

	public void RequestManualSessionsList()
	{
		// Switches to manual mode and requests the first page, sized by
		// manualSessionsListScreen.getMaxSessionsCount. The info screen sets
		// waitingForSessionsListFromMaster, so Update opens the list when results arrive.
		CreateNetworking();
		isCurrQuickStartGameMode = false;

		listHostsFromMaster = null;
		haveMoreHostsFromMaster = false;
		isGettingHostsFromMaster = true;
		
		HomeNet.Networking.Instance.GetMasterServerSessions(GetSessionManualSearchCustomParams(), 0, (byte)manualSessionsListScreen.getMaxSessionsCount);
		DevConsole.Log("StartRequestList from masterServer");
		
		SwitchToInfoScreen(UIState.waitingForSessionsListInfo, Trl.Get("tNetConnectingToMasterServer"), SessionState.waitingForSessionsListFromMaster);
	}

	public void RequestMoreManualHostsFromMaster()
	{
		haveMoreHostsFromMaster = false;
		isGettingHostsFromMaster = true;
		// Paging continues from the masterServerSessionID of the last stored host; with an empty
		// list it starts again from 0.
		uint fromActualSessionID = 0;
		if(listHostsFromMaster != null && listHostsFromMaster.Count > 0)
			fromActualSessionID = listHostsFromMaster[listHostsFromMaster.Count - 1].masterServerSessionID;
		
		HomeNet.Networking.Instance.GetMasterServerSessions(GetSessionManualSearchCustomParams(), fromActualSessionID, (byte)manualSessionsListScreen.getMaxSessionsCount);
	}

	public void CreateSession()
	{
		currSessionState = SessionState.creatingSession;
		
		if (isCurrQuickStartGameMode)
			waitForQuickStartScreen.UpdateInfo();

		// Any previous session is destroyed before the new one is created.
		if (session != null)
		{
			session.Destroy();
			session = null;
		}

		CreateNetworking();

		NetCreateSessionParams createSessionParams = new NetCreateSessionParams();
		createSessionParams.sessionInfo.maxPlayersCount = (byte)gameConfig.playersCount;
		createSessionParams.localPlayerName = gameConfig.localPlayerName;
		createSessionParams.localPlayerAccountUID = CloudSave_UserSession.logged_account_id;
		// Slot 0 holds the player name, slot 1 the config string read by FilterSession, slot 2 the
		// account ID and slot 3 the ban list; IsSessionBannedFromJoin reads slots 2 and 3.
		createSessionParams.sessionInfo.customParams = new string[4];
		createSessionParams.sessionInfo.customParams[0] = gameConfig.localPlayerName; // Name is used for filter
		createSessionParams.sessionInfo.customParams[1] = GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode);
		createSessionParams.sessionInfo.customParams[2] = CloudSave_UserSession.logged_account_id.ToString();
		createSessionParams.sessionInfo.customParams[3] = "";
		
		// Add kicked accountIDs
		if (Player.netBannedPlayersIDs != null && Player.netBannedPlayersIDs.Length > 0)
		{
			for (int i = 0; i < Player.netBannedPlayersIDs.Length; ++i)
			{
				// Joins banned IDs with semicolons and no trailing separator. Example: IDs 7 and 9
				// give "7;9".
				if (createSessionParams.sessionInfo.customParams[3].Length > 0)
					createSessionParams.sessionInfo.customParams[3] += ";";
				createSessionParams.sessionInfo.customParams[3] += Player.netBannedPlayersIDs[i];
			}
		}

		// A LAN-only session broadcasts on the LAN. An online session instead opens UPnP, fetches
		// its public address and registers with the master server.
		createSessionParams.openUPnP = !gameConfig.onlyLANSession;
		createSessionParams.getPublicAddress = !gameConfig.onlyLANSession;
		createSessionParams.registerOnMasterServer = !gameConfig.onlyLANSession;
		createSessionParams.broadcastSessionOnLAN = gameConfig.onlyLANSession;
		
		session = HomeNet.Networking.Instance.CreateSession(createSessionParams);
		
		// On failure, the error info screen resets the state to nothing. On success, the
		// MultiplayerGame is spawned and the state becomes createdSession.
		if (session == null)
		{
			SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetError_StartServerFailed"), SessionState.nothing);
		}
		else
		{
			DevConsole.Log("Net: created session");
			HomeNet.Networking.Instance.customLog -= Event_customLog;
			
			GameObject o = (GameObject) Instantiate(multiplayerGamePrefab, Vector3.zero, Quaternion.identity);
			((MultiplayerGame)o.GetComponent(typeof(MultiplayerGame))).Init(gameConfig, isCurrQuickStartGameMode);
			
			currSessionState = SessionState.createdSession;
			
			if (isCurrQuickStartGameMode)
				waitForQuickStartScreen.UpdateInfo();
			else
				ShowScreen(manualLaunchSessionScreen, UIState.manualLaunchSessionScreen);
		}
	}

	public void OnGameChangedPlayers()
	{
		// Refreshes whichever session screen is visible; the ready and start logic runs in the
		// next Update.
		if (currUIState == UIState.waitForQuickStartScreen)
			waitForQuickStartScreen.UpdateInfo();
		else if (currUIState == UIState.manualLaunchSessionScreen)
			manualLaunchSessionScreen.OnGameChangedPlayers();
		changedPlayers = true;
	}

	public List<NetSessionInfo> GetListHostsFromMaster()
	{
		return listHostsFromMaster;
	}

	public bool HaveMoreHostsFromMaster()
	{
		return haveMoreHostsFromMaster;
	}

	public bool IsGettingHostsFromMaster()
	{
		return isGettingHostsFromMaster;
	}

	public bool OnRestartAndJoinOtherSession(int idx, bool resetOtherSessions)
	{
		// Returns false for an invalid index and changes nothing in that case.
		if (listHostsFromMaster == null || idx < 0 || idx >= listHostsFromMaster.Count)
			return false;

		// Join to best hosts - sorted by master server
		if (resetOtherSessions && listHostsFromMaster.Count > 1)
		{
			if (idx > 0)
				listHostsFromMaster.Insert(0, listHostsFromMaster[idx]);
			listHostsFromMaster.RemoveRange(1, listHostsFromMaster.Count - 1);
			idx = 0;
		}

		// The host's match settings are copied into gameConfig, while the local ship and player
		// name are kept.
		if (gameConfig != null && listHostsFromMaster[idx].customParams.Length >= 2)
		{
			// Copy config from selected host
			MultiplayerGameConfig hostConfig = GetSessionConfigFromCustomParams(listHostsFromMaster[idx].customParams[1]);
			gameConfig.map = hostConfig.map;
			gameConfig.hour = hostConfig.hour;
			gameConfig.allowStorm = hostConfig.allowStorm;
			gameConfig.playersCount = hostConfig.playersCount;
			gameConfig.gameType = hostConfig.gameType;
			gameConfig.onlyLANSession = hostConfig.onlyLANSession;
		}

		// StopNetwork nulls the list, so it is detached first and restored afterwards; Update can
		// then join it once restarting completes.
		List<NetSessionInfo> listHosts = listHostsFromMaster;
		listHostsFromMaster = null;
		StopNetwork();
		listHostsFromMaster = listHosts;
		joinSessionAfterRestartingIdx = idx;

		currSessionState = SessionState.restarting;
		ShowScreen(waitForQuickStartScreen);
		waitForQuickStartScreen.UpdateInfo();
		return true;
	}

	public void OnSelectShip()
	{
		// The ships screen opens without a tier limit, so its back button returns to the start
		// game screen.
		selectShipsTierMin = -1;
		selectShipsTierMax = -1;
		selectedShipInShipsScreen = false;
		selectShipsScreen.SetMultiplayerMatchingTiers(selectShipsTierMin, selectShipsTierMax);
		ShowScreen(selectShipsScreen);
	}

	public void OnSelectCargoShop()
	{
		ShowScreen(shopWindow);
	}

	public void OnSelectedManualHost(int idx)
	{
		if (listHostsFromMaster == null || idx < 0 || idx >= listHostsFromMaster.Count)
			return;

		isCurrQuickStartGameMode = false;

		// Builds gameConfig from the host's parameters, with a cargo ship at index -1 as a
		// placeholder until a ship is chosen. The player name falls back to a translated default.
		// With fewer than two parameters, gameConfig is left unchanged.
		if (listHostsFromMaster[idx].customParams.Length >= 2)
		{
			// GameMode, playersCount, map... copy but this data doesn't have info about ship...
			gameConfig = GetSessionConfigFromCustomParams(listHostsFromMaster[idx].customParams[1]);
			gameConfig.localPlayerShip.type = eShipType.cargo;
			gameConfig.localPlayerShip.localIndex = -1;
			gameConfig.localPlayerShip.uid = 0;
			gameConfig.localPlayerShip.save = "";
			
			if (CloudSave_UserSession.logged_player_name.Length > 0)
 				gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
			else
				gameConfig.localPlayerName = Trl.Get("tNetDefaultPlayerName");
		}
		
		SelectShipAndJoinOtherSession(idx);
	}

	public void SelectShipAndJoinOtherSession(int idx)
	{
		if (listHostsFromMaster == null || idx < 0 || idx >= listHostsFromMaster.Count)
			return;

		joinSessionAfterRestartingIdx = idx;
		
		MultiplayerGameConfig sessionConfig = GetSessionConfigFromCustomParams(listHostsFromMaster[idx].customParams[1]);
		// The allowed tier window is centred on the host ship's tier, and the lower bound is
		// clamped at 0. Example: host tier 1 with a difference of 2 gives the range 0 to 3.
		selectShipsTierMin = Mathf.Max(ShipData.tier[(int)sessionConfig.localPlayerShip.type] - MultiplayerConfig.shipsTierAllowedDifference, 0);
		selectShipsTierMax = ShipData.tier[(int)sessionConfig.localPlayerShip.type] + MultiplayerConfig.shipsTierAllowedDifference;
		selectedShipInShipsScreen = false;
		selectShipsScreen.SetMultiplayerMatchingTiers(selectShipsTierMin, selectShipsTierMax);
		ShowScreen(selectShipsScreen);
	}

	public void OnBackFromSelectShipsScreen()
	{
		// No tier limit, back to start game screen
		if (selectShipsTierMin < 0)
		{
			ShowScreen(startGameScreen);
			return;
		}
		// Join after select ship
		if (selectedShipInShipsScreen)
		{
			if (isCurrQuickStartGameMode)
			{
				if (OnRestartAndJoinOtherSession(joinSessionAfterRestartingIdx, true) == false)
					ShowScreen(waitForQuickStartScreen);
			}
			else
			{
				if(joinSessionAfterRestartingIdx >= 0 && joinSessionAfterRestartingIdx < listHostsFromMaster.Count)
				{
					NetSessionInfo sessionInfo = listHostsFromMaster[joinSessionAfterRestartingIdx];
					JoinToSession(sessionInfo);
				}
				else
				{
					ShowScreen(manualSessionsListScreen);
				}
			}
		}
		else
		{
			// From change ship in wait screen
			if (isCurrQuickStartGameMode)
				ShowScreen(waitForQuickStartScreen);
			else
				ShowScreen(manualSessionsListScreen);
		}
	}

	public void JoinToSession(NetSessionInfo info)
	{
		DevConsole.Log("Net: JoinToSession " + info.hostAddress);

		// The state is set before the join request, so the handlers for completion and destroyed
		// sessions recognise the joining phase. gameConfig must already be set.
		currSessionState = SessionState.joiningToSession;
		CreateNetworking();

		NetJoinSessionParams joinSessionParams = new NetJoinSessionParams(info);
		joinSessionParams.openUPnP = !gameConfig.onlyLANSession;
		joinSessionParams.getPublicAddress = !gameConfig.onlyLANSession;
		joinSessionParams.localPlayerName = gameConfig.localPlayerName;
		joinSessionParams.localPlayerAccountUID = CloudSave_UserSession.logged_account_id;

		session = HomeNet.Networking.Instance.JoinSession(joinSessionParams);
		
		if (session == null)
		{
			SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetError_FailedJoinServer"), SessionState.nothing);
		}
		else
		{
			DevConsole.Log("Net: connecting to: " + info.hostAddress);

			// Quick mode stays on the wait screen. Manual mode shows a connecting message in the
			// joiningToSession state, so the back button returns to the start screen.
			if (isCurrQuickStartGameMode)
				waitForQuickStartScreen.UpdateInfo();
			else
				SwitchToInfoScreen(UIState.joiningToSession, Trl.Get("tNetConnectingServer"), SessionState.joiningToSession);
		}
	}

	/// <summary>
	/// Deactivates every listed screen except the target, then activates the target. Passing null
	/// hides all of them. Each screen is toggled only when its active state differs.
	/// </summary>
	protected void ShowScreen(MonoBehaviour screen)
	{
		if (screen != infoScreen && infoScreen.gameObject.activeSelf)
			infoScreen.gameObject.SetActive(false);

		if (screen != startScreen && startScreen.gameObject.activeSelf)
			startScreen.gameObject.SetActive(false);

		if (screen != playerScoreScreen && playerScoreScreen.gameObject.activeSelf)
			playerScoreScreen.gameObject.SetActive(false);
		
		if (screen != leaderboardsScreen && leaderboardsScreen.gameObject.activeSelf)
			leaderboardsScreen.gameObject.SetActive(false);
		
		if (screen != settingsScreen && settingsScreen.gameObject.activeSelf)
			settingsScreen.gameObject.SetActive(false);

		if (screen != startGameScreen && startGameScreen.gameObject.activeSelf)
			startGameScreen.gameObject.SetActive(false);

		if (screen != waitForQuickStartScreen && waitForQuickStartScreen.gameObject.activeSelf)
			waitForQuickStartScreen.gameObject.SetActive(false);

		if (screen != manualLaunchSessionScreen && manualLaunchSessionScreen.gameObject.activeSelf)
			manualLaunchSessionScreen.gameObject.SetActive(false);

		if (screen != manualSessionsListScreen && manualSessionsListScreen.gameObject.activeSelf)
			manualSessionsListScreen.gameObject.SetActive(false);

		if (screen != selectShipsScreen && selectShipsScreen.gameObject.activeSelf)
			selectShipsScreen.gameObject.SetActive(false);
		if (screen != shopWindow && shopWindow.gameObject.activeSelf)
			shopWindow.gameObject.SetActive(false);

		if (screen && !screen.gameObject.activeSelf)
			screen.gameObject.SetActive(true);
	}

	protected void ShowScreen(MonoBehaviour screen, UIState stateUI)
	{
		ShowScreen(screen);
		currUIState = stateUI;
	}

	/// <summary>
	/// These overloads add recording of the UI state, and then of the session state, after the
	/// screen switch.
	/// </summary>
	protected void ShowScreen(MonoBehaviour screen, UIState stateUI, SessionState stateSession)
	{
		ShowScreen(screen, stateUI);
		currSessionState = stateSession;
	}

	protected void SwitchToStartScreen()
	{
		SwitchToStartScreen(true);
	}

	/// <summary>
	/// The parameterless overload stops the network; false is used where an existing connection
	/// should not be torn down.
	/// </summary>
	protected void SwitchToStartScreen(bool stopNetwork)
	{
		if (stopNetwork)
			StopNetwork();
		ShowScreen(startScreen, UIState.startScreen, SessionState.nothing);
	}

	protected void SwitchToStartGameScreen(bool quickMode)
	{
		SwitchToStartGameScreen(quickMode, true);
	}

	/// <summary>
	/// Sets the quick-mode flag that StartGame and the network handlers later read.
	/// </summary>
	protected void SwitchToStartGameScreen(bool quickMode, bool stopNetwork)
	{
		if (stopNetwork)
			StopNetwork();
		isCurrQuickStartGameMode = quickMode;
		ShowScreen(startGameScreen, UIState.startGameScreen, SessionState.nothing);
	}

	/// <summary>
	/// This overload leaves currSessionState unchanged.
	/// </summary>
	protected void SwitchToInfoScreen(UIState stateUI, string info)
	{
		ShowScreen(infoScreen, stateUI);
		infoScreen.Show(info);
	}

	protected void SwitchToInfoScreen(UIState stateUI, string info, SessionState stateSession)
	{
		SwitchToInfoScreen(stateUI, info);
		currSessionState = stateSession;
	}

	public void OnBackFromStartGameScreen()
	{
		SwitchToStartScreen();
	}

	public void OnBackFromManualLaunchSessionScreen()
	{
		SwitchToStartScreen();
	}

	public void OnBackFromManualSessionListScreen()
	{
		SwitchToStartScreen();
	}

	public void OnBackFromSettingsNoPlayerName()
	{
		if (CloudSave_UserSession.logged_player_name.Length == 0)
		{
			ShowInfoPlayerNameMessage(Trl.Get("tNetInfoDefinePlayerName"));
		}
		else
		{
			SwitchToStartScreen(false);
		}
	}
	/// <summary>
	/// Prevents a second start of the coroutine during the one-second fade.
	/// </summary>
	bool insideBackFromStartScreen= false;
	/// <summary>
	/// Notifies Player, fades out over one second, waits the same time, and then loads the game
	/// level.
	/// </summary>
	public IEnumerator OnBackFromStartScreen()
	{
		if(insideBackFromStartScreen)
			yield break;
		insideBackFromStartScreen = true;
		Player.BackFromMulti(eBackFromMulti.BackFromSessionMenu);
		MUI_Fade.Out(1f);
		yield return new WaitForSeconds(1f);
		LoadingLevel.LoadLevel(LoadingLevel.levelGame, true);
		insideBackFromStartScreen = false;
	}

	public void OnQuickPlayGameFromStartScreen()
	{
		SwitchToStartGameScreen(true);
	}

	public void OnCreateSessionFromStartScreen()
	{
		SwitchToStartGameScreen(false);
	}

	public void OnJoinSessionFromStartScreen()
	{
		RequestManualSessionsList();
	}

	public void OnShowPlayerScoreScreen()
	{
		ShowScreen(playerScoreScreen, UIState.playerScoreScreen, SessionState.nothing);
	}

	public void OnShowLeaderboardsScreen()
	{
		ShowScreen(leaderboardsScreen, UIState.leaderboardsScreen, SessionState.nothing);
	}

	public void OnShowSettingsScreen()
	{
		ShowScreen(settingsScreen, UIState.settingsScreen, SessionState.nothing);
	}

	public void OnOpenGlobalChat()
	{
		// Passing null hides every menu screen, and globalChat then opens its own view.
		ShowScreen(null, UIState.globalChat, SessionState.nothing);
		globalChat.OpenChat();
	}

	public void OnBackFromGlobalChat()
	{
		SwitchToStartScreen(false);
	}

	public void OnBackToStartScreen()
	{
		SwitchToStartScreen();
	}
		
	public void OnBackFromWaitForQuickStartScreen()
	{
		SwitchToStartGameScreen(true);
	}

	public void OnBackFromInfoScreen()
	{
		// Routes by UI state. A pending master request is cancelled, register and version errors
		// go back to quick or start screens, the LAN filtered-session notice creates this player's
		// own session, and the name prompt opens settings. Any other state returns to the start
		// screen and stops the network.
		if (currUIState == UIState.waitingForSessionsListInfo && HomeNet.Networking.Instance != null)
			HomeNet.Networking.Instance.StopGettingMasterServerSessions();

		if (currUIState == UIState.failedInfoRegisterServer || currUIState == UIState.failedInfoInvalidMasterServerVersion)
		{
			if (isCurrQuickStartGameMode)
				SwitchToStartGameScreen(true);
			else
				SwitchToStartScreen();
		}
		else if (currUIState == UIState.infoLanFoundFilteredSession)
		{
			ShowScreen(waitForQuickStartScreen, UIState.waitForQuickStartScreen);
			CreateSession();
		}
		else if(currUIState == UIState.infoChangePlayerName)
			OnShowSettingsScreen();
		else
			SwitchToStartScreen();
	}

	public void ShowInfoPlayerNameMessage(string text)
	{
		SwitchToInfoScreen(UIState.infoChangePlayerName, text, SessionState.nothing);
	}

	/// <summary>
	/// Returns true when the Crosstales BadWord MultiManager finds neither bad words nor
	/// punctuation in the name.
	/// </summary>
	public static bool FilterBadWordPlayerName(string playerName)
	{
		return !Crosstales.BadWord.MultiManager.Contains(playerName, 
			ManagerMask.BadWord | ManagerMask.Punctuation, new string[0]);
	}

	/// <summary>
	/// Returns the chat text with the bad words found by the MultiManager replaced.
	/// </summary>
	public static string FilterBadWordChat(string chat)
	{
		return Crosstales.BadWord.MultiManager.ReplaceAll(chat, ManagerMask.BadWord, new string[0]);
	}
}
