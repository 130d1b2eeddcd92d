/*
 * Shows a waiting screen for a quick-start multiplayer match. The screen text is built from the
 * local game config, the remote players who have joined, and how many players are still missing,
 * and it ends in an animated dot suffix. Update grows the dots every 0.7 seconds and rebuilds the
 * whole text through UpdateInfo, while OnEnable resets the dots and the offer state. While only
 * the local player is present, UpdateInfo fills the buttons with other hosts from the master list,
 * filtered by ship tier, for a limited time. OnJoinOtherSession then picks a join path from the
 * tier match that UpdateInfo stored.
 */
using UnityEngine;

public class MultiplayerWaitForQuickStartScreen : MonoBehaviour
{
	public MultiplayerSession session = null;
	public TextMesh textSession = null;
	public TextMesh textTips = null;
	public TextMesh[] sessionsButtonsTexts = null;

	/// <summary>
	/// Counted from the first UpdateInfo that shows the offer; the offer ends only once the elapsed
	/// time is strictly greater than this.
	/// </summary>
	public int showOtherSessionsMaxTimeSec = 30;

	/// <summary>
	/// Cycles " .", " ..", " ...", then back to " ." once a fourth dot would make it longer than
	/// four characters.
	/// </summary>
	protected string dotsSuffix = " .";
	protected float nextDotTime = 0.0f;
	/// <summary>
	/// True once the offer of other matches is over for this enabling; it stays true until OnEnable
	/// resets it.
	/// </summary>
	protected bool otherSessionsOfferOver = false;
	/// <summary>
	/// Zero means the offer timer has not started yet.
	/// </summary>
	protected float showOtherSessionsStartTime = 0.0f;
	/// <summary>
	/// Decided from the first host in the list only, and read later by OnJoinOtherSession, so a
	/// click uses the value from the latest UpdateInfo.
	/// </summary>
	protected bool otherSessionsMatchingTier = false;

	public void Start()
	{
		// Tips and all session buttons start hidden; UpdateInfo shows buttons only when it fills
		// them.
		textTips.gameObject.SetActive(false);
		for (int i = 0; i < sessionsButtonsTexts.Length; i++)
			sessionsButtonsTexts[i].gameObject.transform.parent.gameObject.SetActive(false);

		UpdateInfo();
	}

	public void OnEnable()
	{
		dotsSuffix = " .";
		nextDotTime = Time.time;
		otherSessionsOfferOver = false;
		showOtherSessionsStartTime = 0;
	}
	
	public void Update()
	{
		if (Time.time - nextDotTime > 0.7f)
		{
			nextDotTime = Time.time;
			dotsSuffix += ".";
			if (dotsSuffix.Length > 4)
				dotsSuffix = " .";

			UpdateInfo();
		}
	}

	public void UpdateInfo()
	{
		int i;
		string info = null;
		string playersNames = string.Empty;
		// Starts at 1 for the local player, whom the player loop skips.
		int foundPlayers = 1;
		string sessionShipType = null;
		string sessionTier = null;
		string sessionGameType = null;
		string sessionPlayersCount = null;
		string sessionFormat = null;

		info = string.Empty;

		if (session.GetGameConfig() != null)
		{
			sessionShipType = Trl.Get("tShipType_" + System.Enum.GetName(typeof(eShipType), session.GetGameConfig().localPlayerShip.type));
			sessionTier = ShipData.tier[(int)session.GetGameConfig().localPlayerShip.type].ToString();
			sessionGameType = Trl.Get("tNetGameType_" + System.Enum.GetName(typeof(eMultiGameType), session.GetGameConfig().gameType));
			// For PvE, the second number is the AI ship count for that player count; otherwise
			// playersCount is split into two equal sides by integer division, so 6 gives 3 and 3,
			// and 5 gives 2 and 2.
			if (session.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvE)
				sessionPlayersCount = Trl.GetFormat("tNetPlayerCountFormat", session.GetGameConfig().playersCount.ToString(), PlayerMulti.GetAIShipsCountForPlayersCount(session.GetGameConfig().playersCount).ToString());
			else
				sessionPlayersCount = Trl.GetFormat("tNetPlayerCountFormat", (session.GetGameConfig().playersCount / 2).ToString(), (session.GetGameConfig().playersCount / 2).ToString());
			sessionFormat = Trl.GetFormat("tNetOtherSessionFormat", sessionShipType, sessionTier, sessionGameType, sessionPlayersCount);
			info += sessionFormat;
			info += "\n";
		}

		// The state check only runs when a config exists; in these states only the search line is
		// shown, all buttons are hidden, and the method returns before listing players.
		if (session.GetGameConfig() != null)
		if (session.GetCurrentSessionState() == SessionState.searchingLanSession ||
			session.GetCurrentSessionState() == SessionState.waitingForSessionsListFromMaster ||
			session.GetCurrentSessionState() == SessionState.joiningToSession ||
			session.GetCurrentSessionState() == SessionState.restarting)
		{
			info += Trl.Get("tNetSearchingForSessions") + dotsSuffix;

			for (i = 0; i < sessionsButtonsTexts.Length; i++)
				sessionsButtonsTexts[i].gameObject.transform.parent.gameObject.SetActive(false);

			textSession.text = info;
			return;
		}

		if (MultiplayerGame.instance)
		{
			// Only remote players who have already selected a ship are listed, and each one adds
			// one to foundPlayers.
			for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
			{
				if (MultiplayerGame.instance.GetPlayers()[i] == MultiplayerGame.instance.GetLocalPlayer())
					continue;
				
				if (MultiplayerGame.instance.GetPlayers()[i].selectedShips.Count > 0)
				{
					if (playersNames.Length > 0)
						playersNames += "\n";
					
					playersNames += MultiplayerGame.instance.GetPlayers()[i].name + " - " + Trl.Get("tShipType_" + System.Enum.GetName(typeof(eShipType), MultiplayerGame.instance.GetPlayers()[i].selectedShips[0].type));
					foundPlayers++;
				}
			}
		}

		if (playersNames.Length > 0)
		{
			info += Trl.Get("tNetJoinedPlayersLabel");
			info += "\n";
			info += playersNames;
			info += "\n";
		}

		// The final else belongs to the outer if, so a missing config also shows "starting game".
		// For example, with playersCount 4: foundPlayers 2 waits for 2, foundPlayers 3 waits for
		// one, and foundPlayers 4 shows starting.
		if (session.GetGameConfig() != null && session.GetGameConfig().playersCount > foundPlayers)
			if (session.GetGameConfig().playersCount - foundPlayers > 1)
				info += Trl.GetFormat("tNetWaitingForRemainingPlayerMulti", (session.GetGameConfig().playersCount - foundPlayers).ToString()) + dotsSuffix;
			else
				info += Trl.Get("tNetWaitingForRemainingPlayerOne") + dotsSuffix;
		else
			info += Trl.Get("tNetStartingGame") + dotsSuffix;

		if (!otherSessionsOfferOver &&
			foundPlayers <= 1 &&
			session.GetListHostsFromMaster() != null &&
			session.GetListHostsFromMaster().Count > 0 &&
			session.GetListHostsFromMaster()[0].customParams.Length >= 2 &&
			session.GetGameConfig() != null)
		{
			// The call that passes the time limit still fills the buttons; the next call takes the
			// else branch and hides them.
			if (showOtherSessionsStartTime == 0)
				showOtherSessionsStartTime = Time.time;
			else if (Time.time - showOtherSessionsStartTime > showOtherSessionsMaxTimeSec)
				otherSessionsOfferOver = true;

			MultiplayerGameConfig othersSessionConfig = session.GetSessionConfigFromCustomParams(session.GetListHostsFromMaster()[0].customParams[1]);

			// The tier match comes from the first host alone, even though the loop below looks at
			// every host.
			int otherSessionTier = ShipData.tier[(int)othersSessionConfig.localPlayerShip.type];
			int localShipTier = ShipData.tier[(int)session.GetGameConfig().localPlayerShip.type];
			otherSessionsMatchingTier = Mathf.Abs(otherSessionTier - localShipTier) <= MultiplayerConfig.shipsTierAllowedDifference;

			// j counts the filled buttons, while i is the host index sent to each button with
			// MUI_SetParam.
			int j = 0;
			for ( i = 0; i < session.GetListHostsFromMaster().Count; i++)
			{
				if (j >= sessionsButtonsTexts.Length)
					break;

				if (session.GetListHostsFromMaster()[i].customParams.Length < 2)
					continue;

				othersSessionConfig = session.GetSessionConfigFromCustomParams(session.GetListHostsFromMaster()[i].customParams[1]);

				// When the first host's tier is out of range, a host is listed only if the player
				// has ships for that host's tier plus or minus the allowed difference; for tier 3
				// with a difference of 1, that means tiers 2 to 4.
				if (!otherSessionsMatchingTier)
				if (!Player.HaveShipsManifestsAvailableForMultiplayerMatchingTier(
					ShipData.tier[(int)othersSessionConfig.localPlayerShip.type] - MultiplayerConfig.shipsTierAllowedDifference,
					ShipData.tier[(int)othersSessionConfig.localPlayerShip.type] + MultiplayerConfig.shipsTierAllowedDifference
					))
					continue;

				sessionsButtonsTexts[j].gameObject.transform.parent.gameObject.SetActive(true);

				sessionShipType = Trl.Get("tShipType_" + System.Enum.GetName(typeof(eShipType), othersSessionConfig.localPlayerShip.type));
				sessionTier = ShipData.tier[(int)othersSessionConfig.localPlayerShip.type].ToString();
				sessionGameType = Trl.Get("tNetGameType_" + System.Enum.GetName(typeof(eMultiGameType), othersSessionConfig.gameType));
				if (othersSessionConfig.gameType == eMultiGameType.eMultiGameTypePvE)
					sessionPlayersCount = Trl.GetFormat("tNetPlayerCountFormat", othersSessionConfig.playersCount.ToString(), PlayerMulti.GetAIShipsCountForPlayersCount(othersSessionConfig.playersCount).ToString());
				else
					sessionPlayersCount = Trl.GetFormat("tNetPlayerCountFormat", (othersSessionConfig.playersCount / 2).ToString(), (othersSessionConfig.playersCount / 2).ToString());
				sessionFormat = Trl.GetFormat("tNetOtherSessionFormat", sessionShipType, sessionTier, sessionGameType, sessionPlayersCount);
				sessionsButtonsTexts[j].text = sessionFormat;
				sessionsButtonsTexts[j].gameObject.transform.parent.gameObject.SendMessage("MUI_SetParam", i);
				j++;
			}

			// If no button was filled, the offer ends for this enabling.
			if (j == 0)
				otherSessionsOfferOver = true;
			else
			{
				if (otherSessionsMatchingTier) {
					info += "\n\n";
					info += Trl.Get("tNetInfoOtherSessionOnMasterMatchingShip");
				} else {
					info += "\n\n";
					info += Trl.Get("tNetInfoOtherSessionOnMasterNotMatchingShip");
				}
			}

			// Hides the buttons left over after the filled ones.
			for (; j < sessionsButtonsTexts.Length; j++)
				sessionsButtonsTexts[j].gameObject.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			// Any failed condition ends the offer until OnEnable, even if hosts appear later.
			otherSessionsOfferOver = true;
			
			for (i = 0; i < sessionsButtonsTexts.Length; i++)
				sessionsButtonsTexts[i].gameObject.transform.parent.gameObject.SetActive(false);
		}

		textSession.text = info;
	}

	public void OnJoinOtherSession(int idx)
	{
		// With a matching tier, it restarts and joins using the current ship; otherwise the player
		// selects a ship before joining.
		if (otherSessionsMatchingTier)
			session.OnRestartAndJoinOtherSession(idx, false);
		else
			session.SelectShipAndJoinOtherSession(idx);
	}

	public void OnBack()
	{
		session.OnBackFromWaitForQuickStartScreen();
	}
}
