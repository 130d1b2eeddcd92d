/*
 * Runs the mission screen's overlay UI in a Unity scene. It covers the single-player victory and
 * defeat windows, the multiplayer results window with its revenge buttons, message boxes with
 * yes/no callbacks, timed info messages, a scrolling multiplayer chat ticker and screenshot
 * capture. Awake stores the one instance in a static field, and the static entry points such as
 * Victory, Defeat, MessageBox and MessageInfo read that field, so Awake must run before they are
 * called. Each frame, Update hides expired info messages, advances chat blinking and scrolling,
 * and refreshes the results window's revenge buttons from MultiplayerGame state. Once
 * BackFromMissionToBase sets closingGame, later end windows, message boxes and non-empty info
 * messages are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable]
public class Mission_UI : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Activated in Awake and Victory. IsMapAvailable needs it active while both no-map buttons are
	/// inactive.
	/// </summary>
	public UnityEngine.GameObject mapButton;

	/// <summary>
	/// Shown by DisableMap and hidden by EnableMap. While it is active, IsMapAvailable reports
	/// false.
	/// </summary>
	public UnityEngine.GameObject noMapButton;

	/// <summary>
	/// Read here only by IsMapAvailable. When active, it also makes the map unavailable.
	/// </summary>
	public UnityEngine.GameObject noMapPortButton;

	public UnityEngine.GameObject VictoryWindow;

	public UnityEngine.TextMesh victoryText;

	public UnityEngine.GameObject DefeatWindow;

	public UnityEngine.GameObject MultiplayerFinishMissionWindow;

	/// <summary>
	/// ShowMultiplayerFinishMissionWindow writes indexes 0 to 12, so at least 13 entries are
	/// needed: 0 title, 1 retry hint, 2-4 damage dealt (hull, sail, crew), 5-7 damage received,
	/// 8-10 damage, victory and total gold, 11 experience, 12 score points.
	/// </summary>
	public UnityEngine.TextMesh[] MultiplayerFinishMissionTexts;

	/// <summary>
	/// Alpha is halved on defeat. Index 1 is hidden together with the score text when there are no
	/// score points to send, so at least two entries are needed in that case.
	/// </summary>
	public UnityEngine.TextMesh[] MultiplayerFinishMissionVictoryLabels;

	/// <summary>
	/// StepChat toggles these renderers to make the show-chat button blink when chat arrives while
	/// the results window is open.
	/// </summary>
	public UnityEngine.GameObject[] MultiplayerFinishShowChatButtonItems;

	public UnityEngine.GameObject MultiplayerFinishButtonClose;

	public UnityEngine.GameObject MultiplayerFinishButtonClose2;

	public UnityEngine.GameObject MultiplayerFinishButtonRevenge;

	public UnityEngine.TextMesh MultiplayerFinishButtonRevengeText;

	/// <summary>
	/// Shown, and checked, once the local player is ready to start a revenge match.
	/// </summary>
	public CloudSave_Checkbox MultiplayerFinishButtonRevengeReady;

	public UnityEngine.GameObject MultiplayerFinishButtonShop;

	public UnityEngine.GameObject MultiplayerLostShipsWindow;

	public UnityEngine.GameObject MessageBoxWindow;

	public UnityEngine.GameObject IngameMessageWindow;

	public UnityEngine.GameObject MultiplayerWarningWindow;

	public UnityEngine.TextMesh MultiplayerWarningText;

	/// <summary>
	/// Null entries are skipped. Victory, Defeat, MultiplayerLostShips and message boxes that hide
	/// windows deactivate the rest.
	/// </summary>
	public UnityEngine.GameObject[] windowsToHide;

	public GameIAPShop iapShopScript;

	public MultiplayerGameChatScreenKeyboard chatKeyboard;

	public MultiplayerGameChatScreenKeyboard chatInputKeyboard;

	public UnityEngine.TextMesh[] chatLines;

	/// <summary>
	/// Seconds between scroll steps, each dropping the oldest queued chat message. Larger values
	/// scroll more slowly.
	/// </summary>
	public float chatScrollSpeed = 2f;

	public UnityEngine.TextMesh freeBonusItemText;

	public UnityEngine.GameObject freeBonusItemIcon;

	/// <summary>
	/// Holds at most one pending callback. A new message box overwrites it, and each button handler
	/// clears it before calling it, so it fires at most once.
	/// </summary>
	private Boo.Lang.ICallable messageBoxCallback;

	/// <summary>
	/// Time.time at which Update hides the info message. Zero means no automatic hiding.
	/// </summary>
	private float messageInfoHideTime;

	/// <summary>
	/// Lets OnClickInfoMessage close the info message. Cleared whenever the message is hidden by
	/// time or by empty text.
	/// </summary>
	private bool ingameMessageCanBeSkipped;

	/// <summary>
	/// Set once by BackFromMissionToBase and never cleared in this class. It guards against a
	/// second return to base and against new windows while leaving.
	/// </summary>
	private bool closingGame;

	/// <summary>
	/// Kept so that OnClickMultiplayerFinishMission reports Victory or Defeat to
	/// BackFromMissionToBase.
	/// </summary>
	private bool finishMissionVictory;

	/// <summary>
	/// Queue of raw chat messages. It is padded with empty strings so that a new message lands in
	/// the bottom chat line.
	/// </summary>
	private List<string> scrolledChatLines = new List<string>();

	/// <summary>
	/// Time of the last scroll step or refill. StepChat compares it against chatScrollSpeed.
	/// </summary>
	private float lastChatScrollSpeedTime;

	/// <summary>
	/// Set when chat arrives. The refill is deferred until the chat lines are visible.
	/// </summary>
	private bool updateChatLines;

	/// <summary>
	/// Time.time of the next blink toggle. Zero means the blink is idle.
	/// </summary>
	private float blinkMultiplayerShowChatButtonsTime;

	/// <summary>
	/// Remaining visible phases of the chat button blink. Each received message sets it to 5.
	/// </summary>
	private float blinkMultiplayerShowChatButtonsCount;

	/// <summary>
	/// Time.time of the next revenge-text toggle. Zero means the blink has not started.
	/// </summary>
	private float blinkMultiplayerFinishMissionRevange;

	/// <summary>
	/// Sticky: once set it stays true, even if MultiplayerGame stops reporting the local player as
	/// ready.
	/// </summary>
	private bool readyStartRevengeByLocalPlayer;

	[NonSerialized]
	private static Mission_UI inst;

	/// <summary>
	/// Time.time at Start. Marks the beginning of the 60-second window for offering the free bonus
	/// item message.
	/// </summary>
	private float startTime;

	/// <summary>
	/// The CaptureAndSave object, either found in the scene or instantiated from Resources. It
	/// stays null if neither works, and that disables screenshots and listener registration.
	/// </summary>
	private UnityEngine.GameObject captureAndSave;

	[NonSerialized]
	protected static bool shownFreeBonusItemMessage;

	/// <summary>
	/// Puts every window into its starting visibility and registers the instance. This lets other
	/// scripts' Start methods call Instance and the static helpers.
	/// </summary>
	public virtual void Awake()
	{
		mapButton.SetActive(true);
		VictoryWindow.SetActive(false);
		DefeatWindow.SetActive(false);
		MultiplayerFinishMissionWindow.SetActive(false);
		MultiplayerLostShipsWindow.SetActive(false);
		MultiplayerWarningWindow.SetActive(false);
		inst = this;
	}

	/// <summary>
	/// Returns the instance registered by the most recent Awake, or null if no Awake has run.
	/// </summary>
	public static Mission_UI Instance()
	{
		return inst;
	}

	public virtual void Start()
	{
		// Outside multiplayer, the chat line objects are destroyed and the array is emptied, so
		// the chat code sees a length of 0 and returns early.
		if (!MultiplayerGame.instance) {
			int i = 0;
			while (i < chatLines.Length) {
				UnityEngine.Object.Destroy(chatLines[i].gameObject);
				i++;
			}
			chatLines = new UnityEngine.TextMesh[0];
		}
		// Without multiplayer or chat lines this returns at once; otherwise, with an empty queue,
		// it blanks every line.
		FillChatLines();
		// The message text uses the translated name of the free item's SKU.
		if (GameIAPShop.HaveFreeBonusItem()) {
			var item = GameIAPShop.GetFreeBonusItemSku();
			if (freeBonusItemText)
				freeBonusItemText.text = Trl.GetFormat("tIAPGetFreeBonusItemMessage", Trl.Get("tName_" + GameIAPShop.GetSkuForTrl(item)));
			if (freeBonusItemIcon && iapShopScript) {
				var shopItem = iapShopScript.gameCallbacks.FindIAPShopItemFromSku(item);
				// The icon material is copied only when the shop knows the SKU and both the
				// material and the icon's renderer exist.
				if (shopItem != null)
					if (shopItem.iconMaterial && freeBonusItemIcon.renderer)
						freeBonusItemIcon.renderer.material = shopItem.iconMaterial;
			}
		}
		startTime = UnityEngine.Time.time;
		// Reuses a CaptureAndSave already in the scene rather than loading a second one from the
		// prefab.
		var captureAndSaveInstance = (CaptureAndSave)UnityEngine.Object.FindObjectOfType(typeof(CaptureAndSave));
		if (captureAndSaveInstance)
			captureAndSave = captureAndSaveInstance.gameObject;
		else {
			var prefab = UnityEngine.Resources.Load("CaptureAndSave/CaptureAndSave");
			if (prefab) {
				captureAndSave = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
				if (captureAndSave)
					if (captureAndSave.GetComponent(typeof(CaptureAndSave)))
						((CaptureAndSave)captureAndSave.GetComponent(typeof(CaptureAndSave))).FILENAME_PREFIX = "ThePirate_Screenshot";
			}
		}
		// Listeners are added only when a helper exists. OnDestroy checks the same condition, so
		// adds and removes stay paired; removing with a new delegate works because delegates
		// compare equal by target and method.
		if (captureAndSave) {
			CaptureAndSaveEventListener.onError += new CaptureAndSaveEventListener.OnError(OnScreenshotError);
			CaptureAndSaveEventListener.onSuccess += new CaptureAndSaveEventListener.OnSuccess(OnScreenshotSuccess);
		}
	}

	public virtual void OnDestroy()
	{
		if (captureAndSave) {
			CaptureAndSaveEventListener.onError -= new CaptureAndSaveEventListener.OnError(OnScreenshotError);
			CaptureAndSaveEventListener.onSuccess -= new CaptureAndSaveEventListener.OnSuccess(OnScreenshotSuccess);
		}
	}

	public virtual void Update()
	{
		// A zero hide time never expires, which leaves messages shown with showtime <= 0 open.
		if (messageInfoHideTime > 0 && UnityEngine.Time.time > messageInfoHideTime) {
			IngameMessageWindow.SetActive(false);
			messageInfoHideTime = 0;
			ingameMessageCanBeSkipped = false;
		}
		StepChat();
		UpdateMultiplayerFinishWindow();
	}

	public virtual void RestartMission()
	{
		Player.Load();
	}

	/// <summary>
	/// The first call wins; later calls stop at once because closingGame stays set. In multiplayer,
	/// the result goes to Player.BackFromMulti unless a revenge restart is in progress; in single
	/// player, Player.Load runs instead. The screen fades over 1 s before the network shuts down
	/// and the game or multiplayer level loads.
	/// </summary>
	public virtual IEnumerator BackFromMissionToBase(eBackFromMulti result)
	{
		if (closingGame)
			yield break;
		closingGame = true;
		bool multiplayer = false;
		bool multiplayerQuickStart = false;
		if (MultiplayerGame.instance) {
			if (!MultiplayerGame.instance.IsRestartingRevenge())
				Player.BackFromMulti(result);
			multiplayer = true;
			multiplayerQuickStart = MultiplayerGame.instance.IsQuickStartGameMode();
		} else
			Player.Load();
		MUI_Fade.Out(1.0f);
		yield return new UnityEngine.WaitForSeconds(1.0f);
		// Called in both modes, not only after multiplayer.
		MultiplayerGame.ShutdownNetwork();
		if (multiplayer)
			MultiplayerSession.SetIsComingBackFromMultiplayerMission(multiplayerQuickStart);
		LoadingLevel.LoadLevel((!multiplayer) ? LoadingLevel.levelGame : LoadingLevel.levelMultiplayer, false, null, multiplayer);
	}

	public static bool IsClosingGame()
	{
		// Needs an instance; there is no null check on inst.
		return inst.closingGame;
	}

	public virtual void OnClickMultiplayerFinishMission()
	{
		DevConsole.Log("OnClickMultiplayerFinishMission victory=" + finishMissionVictory);
		// Converts the stored outcome into the eBackFromMulti value for the return-to-base
		// coroutine.
		StartCoroutine_Auto(BackFromMissionToBase(((!finishMissionVictory) ? eBackFromMulti.Defeat : eBackFromMulti.Victory)));
	}

	public virtual void OnClickMultiplayerFinishRevenge()
	{
		if (MultiplayerGame.instance)
			MultiplayerGame.instance.RequestLocalPlayerRevenge();
	}

	public virtual void OnClickMultiplayerReadyRevenge()
	{
		if (MultiplayerGame.instance)
			MultiplayerGame.instance.SetReadyLocalPlayerRevenge();
	}

	public virtual void OnClickMultiplayerLostShips()
	{
		DevConsole.Log("OnClickMultiplayerLostShips");
	}

	/// <summary>
	/// Only ever sets the result to true and never to false, so the caller's default stands when
	/// ads or the reward are unavailable. The other GameCondition methods follow the same pattern.
	/// </summary>
	public virtual void GameCondition_CanShowRewardForViewAds(GameConditionResult result)
	{
		if (GameIAPShop.IsWatchAdvertisementRewardPossible() && GameAdsController.IsAvailableRewardVideoAd())
			result.result = true;
	}

	public virtual void OnClickRewardForViewAds()
	{
		// Step one of the ad reward chain: confirmation box, then OnResultRewardForViewAds, then
		// the ad, then RewardVideoAdWatchedCallback.
		string t = Trl.GetFormat("tMessageRewardForViewAds_video", GameIAPShop.GetWatchRewardVideoAdGold().ToString());
		MessageBoxNoTranslate(t, true, new BoolCallback(OnResultRewardForViewAds));
	}

	public virtual void OnResultRewardForViewAds(bool yes)
	{
		if (yes == false)
			return;
		GameAdsController.ShowRewardVideoAd(RewardVideoAdWatchedCallback, "sku_fake_from_buttonclick");
	}

	public virtual void RewardVideoAdWatchedCallback(string sku)
	{
		// The shop script handles the reward; this method then shows the confirmation message with
		// no callback.
		iapShopScript.RewardVideoAdWatchedCallback(sku);
		string t = Trl.GetFormat("tMessageRewardForViewAdsReceived", GameIAPShop.GetWatchRewardVideoAdGold().ToString());
		MessageBoxNoTranslate(t, false, null);
	}

	public virtual void GameCondition_CanShowFreeBonusItem(GameConditionResult result)
	{
		// Example: with startTime 10 and Time.time 75, the difference is 65, which is not under
		// 60, so the message is not offered.
		if (shownFreeBonusItemMessage == false && UnityEngine.Time.time - startTime < 60.0f && GameIAPShop.HaveFreeBonusItem())
			result.result = true;
	}

	public virtual void OnClickMessageFreeBonusItem()
	{
		shownFreeBonusItemMessage = true;
	}

	public static void SetVictoryText(string t)
	{
		inst.victoryText.text = t;
	}

	/// <summary>
	/// Order matters: zoom off, chat closed, overlays hidden, and only then the result window. In
	/// single player, the map button is also re-enabled.
	/// </summary>
	public static void Victory()
	{
		if (IsClosingGame())
			return;
		ShipControl.Instance().ZoomOff();
		HideMultiplayerChat();
		inst.MultiplayerLostShipsWindow.SetActive(false);
		foreach (var ui in inst.windowsToHide)
			if (ui != null)
				ui.SetActive(false);
		if (MultiplayerGame.instance)
			ShowMultiplayerFinishMissionWindow(true);
		else {
			inst.VictoryWindow.SetActive(true);
			inst.mapButton.SetActive(true);
		}
	}

	public static void ShowMultiplayerFinishMissionWindow(bool victory)
	{
		HideMultiplayerChat();
		// The cast drops any fractional part of the summed dealt damage before experience is
		// computed. For example, 120.6 + 30.2 + 10 gives 160.8, which becomes 160.
		var expAward = Player.CalcExperienceFromMultiplayerDamage((int)(MultiplayerGame.instance.GetTotalDealtDamage_hull() + MultiplayerGame.instance.GetTotalDealtDamage_sail() + MultiplayerGame.instance.GetTotalDealtDamage_crew()));
		inst.finishMissionVictory = victory;
		inst.MultiplayerFinishMissionWindow.SetActive(true);
		inst.MultiplayerFinishMissionTexts[0].text = ((!victory) ? Trl.Get("tMultiplayerMissionFailed") : Trl.Get("tMultiplayerMissionFinished"));
		inst.MultiplayerFinishMissionTexts[1].text = ((!victory) ? Trl.Get("tMultiplayerTryAgain") : string.Empty);
		// parseInt turns each total into a whole number before it is displayed.
		inst.MultiplayerFinishMissionTexts[2].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalDealtDamage_hull()).ToString();
		inst.MultiplayerFinishMissionTexts[3].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalDealtDamage_sail()).ToString();
		inst.MultiplayerFinishMissionTexts[4].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalDealtDamage_crew()).ToString();
		inst.MultiplayerFinishMissionTexts[5].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalReceivedDamage_hull()).ToString();
		inst.MultiplayerFinishMissionTexts[6].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalReceivedDamage_sail()).ToString();
		inst.MultiplayerFinishMissionTexts[7].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetTotalReceivedDamage_crew()).ToString();
		inst.MultiplayerFinishMissionTexts[8].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionDamageRewardGold()).ToString();
		inst.MultiplayerFinishMissionTexts[9].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionVictoryRewardGold()).ToString();
		inst.MultiplayerFinishMissionTexts[10].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionTotalRewardGold()).ToString();
		inst.MultiplayerFinishMissionTexts[11].text = expAward.ToString();
		inst.MultiplayerFinishMissionTexts[12].text = UnityScript.Lang.UnityBuiltins.parseInt(MultiplayerGame.instance.GetFinishMissionScorePoints()).ToString();
		// On defeat, the victory gold, the score and the victory labels are dimmed by halving
		// their current alpha, for example 1.0 to 0.5. Nothing here restores the alpha, so a
		// second defeat call on the same objects halves it again, to 0.25.
		if (!victory) {
			var goldAlpha = inst.MultiplayerFinishMissionTexts[9].color.a / 2;
			var goldColor = inst.MultiplayerFinishMissionTexts[9].color;
			goldColor.a = goldAlpha;
			inst.MultiplayerFinishMissionTexts[9].color = goldColor;
			var scoreAlpha = inst.MultiplayerFinishMissionTexts[12].color.a / 2;
			var scoreColor = inst.MultiplayerFinishMissionTexts[12].color;
			scoreColor.a = scoreAlpha;
			inst.MultiplayerFinishMissionTexts[12].color = scoreColor;
			for (int i = 0; i < inst.MultiplayerFinishMissionVictoryLabels.Length; i++) {
				var c = inst.MultiplayerFinishMissionVictoryLabels[i].color.a / 2;
				var color = inst.MultiplayerFinishMissionVictoryLabels[i].color;
				color.a = c;
				inst.MultiplayerFinishMissionVictoryLabels[i].color = color;
			}
		}
		// Hides both the score value and the score label, which is victory label index 1.
		if (!MultiplayerGame.instance.HaveScorePointsToSend()) {
			inst.MultiplayerFinishMissionTexts[12].gameObject.SetActive(false);
			inst.MultiplayerFinishMissionVictoryLabels[1].gameObject.SetActive(false);
		}
		// When revenge is possible, Close2 and Revenge replace the single Close button.
		// UpdateMultiplayerFinishWindow adjusts these each frame afterwards.
		if (MultiplayerGame.instance.IsRevengePossible()) {
			inst.MultiplayerFinishButtonClose.SetActive(false);
			inst.MultiplayerFinishButtonClose2.SetActive(true);
			inst.MultiplayerFinishButtonRevenge.SetActive(true);
		} else {
			inst.MultiplayerFinishButtonClose.SetActive(true);
			inst.MultiplayerFinishButtonClose2.SetActive(false);
			inst.MultiplayerFinishButtonRevenge.SetActive(false);
		}
		// Resets the revenge display: text visible, ready checkbox and shop hidden, and the blink
		// timer zeroed so the next blink starts with a fresh 0.8 s delay.
		inst.MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled = true;
		inst.MultiplayerFinishButtonRevengeReady.gameObject.SetActive(false);
		inst.MultiplayerFinishButtonShop.SetActive(false);
		inst.blinkMultiplayerFinishMissionRevange = 0;
	}

	/// <summary>
	/// Runs every frame while the results window is active. Only the first matching state applies,
	/// in priority order: revenge impossible, local player ready, revenge restarting, then revenge
	/// requested by any player.
	/// </summary>
	public virtual void UpdateMultiplayerFinishWindow()
	{
		if (!MultiplayerGame.instance)
			return;
		if (!MultiplayerFinishMissionWindow.activeInHierarchy)
			return;
		// The Close-only layout is restored only while a revenge or ready control is still
		// visible, so this resets once and then stays idle.
		if (!MultiplayerGame.instance.IsRevengePossible()) {
			if (MultiplayerFinishButtonRevenge.activeInHierarchy || MultiplayerFinishButtonRevengeReady.gameObject.activeInHierarchy)
			{
				MultiplayerFinishButtonClose.SetActive(true);
				MultiplayerFinishButtonClose2.SetActive(false);
				MultiplayerFinishButtonRevenge.SetActive(false);
				MultiplayerFinishButtonRevengeReady.gameObject.SetActive(false);
				MultiplayerFinishButtonShop.SetActive(false);
			}
		} else if (MultiplayerGame.instance.IsReadyStartRevengeByLocalPlayer() || readyStartRevengeByLocalPlayer) {
			readyStartRevengeByLocalPlayer = true;
			if (MultiplayerFinishButtonShop.activeSelf)
				MultiplayerFinishButtonShop.SetActive(false);
			if (MultiplayerFinishButtonRevenge.activeSelf)
				MultiplayerFinishButtonRevenge.SetActive(false);
			if (!MultiplayerFinishButtonRevengeReady.gameObject.activeSelf)
				MultiplayerFinishButtonRevengeReady.gameObject.SetActive(true);
			MultiplayerFinishButtonRevengeReady.isChecked = true;
		} else if (MultiplayerGame.instance.IsRestartingRevenge()) {
			if (!MultiplayerFinishButtonShop.activeSelf)
				MultiplayerFinishButtonShop.SetActive(true);
			if (MultiplayerFinishButtonRevenge.activeSelf)
				MultiplayerFinishButtonRevenge.SetActive(false);
			MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled = true;
			if (!MultiplayerFinishButtonRevengeReady.gameObject.activeSelf)
				MultiplayerFinishButtonRevengeReady.gameObject.SetActive(true);
		} else if (MultiplayerGame.instance.IsRevengeRequestedByAnyPlayer()) {
			if (MultiplayerFinishButtonShop.activeSelf)
				MultiplayerFinishButtonShop.SetActive(false);
			if (!MultiplayerFinishButtonRevenge.activeSelf)
				MultiplayerFinishButtonRevenge.SetActive(true);
			if (MultiplayerFinishButtonRevengeReady.gameObject.activeSelf)
				MultiplayerFinishButtonRevengeReady.gameObject.SetActive(false);
			// The first toggle happens 0.8 s after requests appear. After that the text stays
			// hidden for 0.5 s and shown for 0.8 s, alternately.
			if (blinkMultiplayerFinishMissionRevange == 0)
				blinkMultiplayerFinishMissionRevange = UnityEngine.Time.time + 0.8f;
			if (UnityEngine.Time.time > blinkMultiplayerFinishMissionRevange) {
				MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled = !MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled;
				var show = MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled;
				blinkMultiplayerFinishMissionRevange = UnityEngine.Time.time + ((!show) ? 0.5f : 0.8f);
			}
		}
	}

	public static UnityEngine.GameObject GetMultiplayerFinishMissionWindow()
	{
		return inst.MultiplayerFinishMissionWindow;
	}

	/// <summary>
	/// Does nothing without an instance. TextChanged is sent only when the text actually changes,
	/// so repeated calls with the same message do not re-notify listeners.
	/// </summary>
	public static void ShowMultiplayerWarningMessage(string msg)
	{
		if (!inst)
			return;
		if (!inst.MultiplayerWarningWindow.activeSelf)
			inst.MultiplayerWarningWindow.SetActive(true);
		if (inst.MultiplayerWarningText.text != msg) {
			inst.MultiplayerWarningText.text = msg;
			inst.MultiplayerWarningText.SendMessage("TextChanged", UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void HideMultiplayerWarningMessage()
	{
		if (!inst)
			return;
		if (inst.MultiplayerWarningWindow.activeSelf)
			inst.MultiplayerWarningWindow.SetActive(false);
	}

	public static void ShowMap()
	{
		inst.mapButton.SetActive(true);
	}

	public static void HideMap()
	{
		inst.mapButton.SetActive(false);
	}

	public static void DisableMap()
	{
		inst.noMapButton.SetActive(true);
	}

	public static void EnableMap()
	{
		inst.noMapButton.SetActive(false);
	}

	/// <summary>
	/// True only when the map button is active and neither blocking button is shown.
	/// </summary>
	public static bool IsMapAvailable()
	{
		return inst.mapButton.activeSelf && !inst.noMapButton.activeSelf && !inst.noMapPortButton.activeSelf;
	}

	public static void Defeat()
	{
		if (IsClosingGame())
			return;
		ShipControl.Instance().ZoomOff();
		HideMultiplayerChat();
		inst.MultiplayerLostShipsWindow.SetActive(false);
		foreach (var ui in inst.windowsToHide)
			if (ui != null)
				ui.SetActive(false);
		if (MultiplayerGame.instance)
			ShowMultiplayerFinishMissionWindow(false);
		else {
			// The single-player defeat clears Player.attackingEnemyBase. Unlike Victory, it does
			// not re-enable the map button.
			Player.attackingEnemyBase = false;
			inst.DefeatWindow.SetActive(true);
		}
	}

	/// <summary>
	/// Shows its own window rather than the results window, and leaves the victory and defeat
	/// windows untouched.
	/// </summary>
	public static void MultiplayerLostShips()
	{
		if (IsClosingGame())
			return;
		ShipControl.Instance().ZoomOff();
		HideMultiplayerChat();
		foreach (var ui in inst.windowsToHide)
			if (ui != null)
				ui.SetActive(false);
		inst.MultiplayerLostShipsWindow.SetActive(true);
	}

	/// <summary>
	/// Translates the key first. Uses the defaults: show immediately and hide windowsToHide.
	/// </summary>
	public static void MessageBox(string text, bool yesno, Boo.Lang.ICallable callback)
	{
		MessageBoxNoTranslate(Trl.Get(text), yesno, callback);
	}

	public static void MessageBoxNoTranslate(string text, bool yesno, Boo.Lang.ICallable callback)
	{
		inst.MessageBoxNoTranslate2(text, yesno, callback, false, true);
	}

	public static void MessageBoxNoTranslate(string text, bool yesno, Boo.Lang.ICallable callback, bool waitForEmptyScreen, bool hideWindowsToHide)
	{
		inst.MessageBoxNoTranslate2(text, yesno, callback, waitForEmptyScreen, hideWindowsToHide);
	}

	/// <summary>
	/// Starts the box as a coroutine on this component, so when waitForEmptyScreen is set the call
	/// returns before the box appears.
	/// </summary>
	public virtual void MessageBoxNoTranslate2(string text, bool yesno, Boo.Lang.ICallable callback, bool waitForEmptyScreen, bool hideWindowsToHide)
	{
		StartCoroutine_Auto(MessageBoxNoTranslate3(text, yesno, callback, waitForEmptyScreen, hideWindowsToHide, false));
	}

	/// <summary>
	/// Chooses one of three button sets. A replaced yes/no box uses set 3. Otherwise, when
	/// hideWindowsToHide is set, set 1 is used, and when it is not, set 2 is used. Within a set,
	/// yesno picks Yes/No over Close, and every other button is deactivated.
	/// </summary>
	public virtual IEnumerator MessageBoxNoTranslate3(string text, bool yesno, Boo.Lang.ICallable callback, bool waitForEmptyScreen, bool hideWindowsToHide, bool yesnoreplaced)
	{
		// Polls every 0.2 s until IngameUI is visible or closing begins.
		if (waitForEmptyScreen)
			while (!IsClosingGame() && !IngameUI.IsVisible())
				yield return new UnityEngine.WaitForSeconds(0.2f);
		if (IsClosingGame())
			yield break;
		ShipControl.Instance().ZoomOff();
		if (hideWindowsToHide)
			foreach (var ui in inst.windowsToHide)
				if (ui != null)
					ui.SetActive(false);
		inst.MessageBoxWindow.SetActive(true);
		// Overwrites any earlier pending callback. Clicks on the earlier box then reach this
		// callback.
		inst.messageBoxCallback = callback;
		// Each named child must exist under the window; otherwise .gameObject on the missing child
		// throws.
		var buttonClose = inst.MessageBoxWindow.transform.Find("ButtonClose").gameObject;
		var buttonYes = inst.MessageBoxWindow.transform.Find("ButtonYes").gameObject;
		var buttonNo = inst.MessageBoxWindow.transform.Find("ButtonNo").gameObject;
		var buttonClose2 = inst.MessageBoxWindow.transform.Find("ButtonClose2").gameObject;
		var buttonYes2 = inst.MessageBoxWindow.transform.Find("ButtonYes2").gameObject;
		var buttonNo2 = inst.MessageBoxWindow.transform.Find("ButtonNo2").gameObject;
		var buttonYes3 = inst.MessageBoxWindow.transform.Find("ButtonYes3").gameObject;
		var buttonNo3 = inst.MessageBoxWindow.transform.Find("ButtonNo3").gameObject;
		if (yesnoreplaced && yesno != false) {
			buttonClose.SetActive(false);
			buttonYes.SetActive(false);
			buttonNo.SetActive(false);
			buttonClose2.SetActive(false);
			buttonYes2.SetActive(false);
			buttonNo2.SetActive(false);
			buttonYes3.SetActive(true);
			buttonNo3.SetActive(true);
		} else {
			if (hideWindowsToHide) {
				if (yesno) {
					buttonClose.SetActive(false);
					buttonYes.SetActive(true);
					buttonNo.SetActive(true);
				} else {
					buttonClose.SetActive(true);
					buttonYes.SetActive(false);
					buttonNo.SetActive(false);
				}
				buttonClose2.SetActive(false);
				buttonYes2.SetActive(false);
				buttonNo2.SetActive(false);
			} else {
				if (yesno) {
					buttonClose2.SetActive(false);
					buttonYes2.SetActive(true);
					buttonNo2.SetActive(true);
				} else {
					buttonClose2.SetActive(true);
					buttonYes2.SetActive(false);
					buttonNo2.SetActive(false);
				}
				buttonClose.SetActive(false);
				buttonYes.SetActive(false);
				buttonNo.SetActive(false);
			}
			buttonYes3.SetActive(false);
			buttonNo3.SetActive(false);
		}
		var textObj = inst.MessageBoxWindow.transform.Find("Text").gameObject;
		((UnityEngine.TextMesh)textObj.GetComponent(typeof(UnityEngine.TextMesh))).text = text;
		textObj.SendMessage("TextChanged", UnityEngine.SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Close reports true, the same as Yes. The callback is cleared before it is invoked, so a
	/// callback that opens another box keeps its newly stored callback.
	/// </summary>
	public virtual void OnClickMessageBoxClose()
	{
		if (messageBoxCallback != null) {
			var callback = messageBoxCallback;
			messageBoxCallback = null;
			callback.Call(new object[] { true });
		}
	}

	public virtual void OnClickMessageBoxYes()
	{
		if (messageBoxCallback != null) {
			var callback = messageBoxCallback;
			messageBoxCallback = null;
			callback.Call(new object[] { true });
		}
	}

	public virtual void OnClickMessageBoxNo()
	{
		if (messageBoxCallback != null) {
			var callback = messageBoxCallback;
			messageBoxCallback = null;
			callback.Call(new object[] { false });
		}
	}

	/// <summary>
	/// Empty text always hides the message, even while closing; non-empty text is ignored while
	/// closing. Example: showtime 3 at Time.time 10 sets the hide time to 13, while showtime 0
	/// keeps the message up until it is cleared or skipped.
	/// </summary>
	public static void MessageInfo(string text, float showtime, bool canBeSkipped)
	{
		if (text.Length > 0 && IsClosingGame())
			return;
		if (text.Length == 0) {
			inst.IngameMessageWindow.SetActive(false);
			inst.messageInfoHideTime = 0;
			inst.ingameMessageCanBeSkipped = false;
		} else {
			inst.IngameMessageWindow.SetActive(true);
			var textObj = inst.IngameMessageWindow.transform.Find("Anchor Upper_Center/Text").gameObject;
			((UnityEngine.TextMesh)textObj.GetComponent(typeof(UnityEngine.TextMesh))).text = text;
			textObj.SendMessage("TextChanged", UnityEngine.SendMessageOptions.DontRequireReceiver);
			inst.messageInfoHideTime = ((showtime <= 0) ? 0 : UnityEngine.Time.time + showtime);
			inst.ingameMessageCanBeSkipped = canBeSkipped;
		}
	}

	public virtual void OnClickInfoMessage()
	{
		// Hides the window only. The hide time is left set, so Update later resets the state when
		// it expires.
		if (ingameMessageCanBeSkipped)
			inst.IngameMessageWindow.SetActive(false);
	}

	/// <summary>
	/// The int argument is nonzero when the chat is opened from the results window. That window,
	/// otherwise the ingame UI window, is passed to both keyboards to hide or show. The keyboard
	/// activated depends on ChatScreenKeyboard.showInputOnlyKeyboard.
	/// </summary>
	public virtual void OnShowMultiplayerChat(int fromFinishMissionWindow)
	{
		var list = new List<UnityEngine.GameObject>();
		if (fromFinishMissionWindow != 0)
			list.Add(MultiplayerFinishMissionWindow);
		else
			list.Add(IngameUI.GetWindow());
		chatKeyboard.hideShowWindows = list.ToArray();
		chatInputKeyboard.hideShowWindows = list.ToArray();
		var keyboard = (!ChatScreenKeyboard.showInputOnlyKeyboard) ? chatKeyboard : chatInputKeyboard;
		keyboard.gameObject.SetActive(true);
	}

	/// <summary>
	/// Cancels only keyboards that are currently active in the hierarchy.
	/// </summary>
	public static void HideMultiplayerChat()
	{
		if (inst.chatKeyboard && inst.chatKeyboard.gameObject.activeInHierarchy)
			inst.chatKeyboard.CancelKeyboard();
		if (inst.chatInputKeyboard && inst.chatInputKeyboard.gameObject.activeInHierarchy)
			inst.chatInputKeyboard.CancelKeyboard();
	}

	public static void OnReceivedMultiplayerChat(string chat)
	{
		if (inst.chatKeyboard && inst.chatKeyboard.gameObject.activeInHierarchy)
			inst.chatKeyboard.OnReceivedMultiplayerChat();
		if (inst.chatInputKeyboard && inst.chatInputKeyboard.gameObject.activeInHierarchy)
			inst.chatInputKeyboard.OnReceivedMultiplayerChat();
		// With 4 chat lines: an empty queue gets three blanks and then the message, so it shows at
		// the bottom; a full queue of 4 drops its oldest entry before adding, staying at 4.
		if (inst.scrolledChatLines.Count >= inst.chatLines.Length)
			inst.scrolledChatLines.RemoveAt(0);
		else
			while (inst.scrolledChatLines.Count < inst.chatLines.Length - 1)
				inst.scrolledChatLines.Add(string.Empty);
		inst.scrolledChatLines.Add(chat);
		inst.updateChatLines = true;
		// Sets the blink to five phases. The timer starts only if the blink is idle, so a blink
		// already running is not delayed.
		if (inst.MultiplayerFinishMissionWindow.activeInHierarchy) {
			inst.blinkMultiplayerShowChatButtonsCount = 5;
			if (inst.blinkMultiplayerShowChatButtonsTime == 0)
				inst.blinkMultiplayerShowChatButtonsTime = UnityEngine.Time.time + 0.8f;
		}
	}

	public virtual void StepChat()
	{
		// Toggles every item's renderer. show ends up as the state of the last non-null item. Each
		// visible phase lasts 0.8 s and each hidden phase 0.5 s. After five visible phases the
		// count reaches 0 and the timer resets to idle.
		if (blinkMultiplayerShowChatButtonsCount > 0 && UnityEngine.Time.time > blinkMultiplayerShowChatButtonsTime) {
			var show = false;
			for (int i = 0; i < MultiplayerFinishShowChatButtonItems.Length; i++)
				if (MultiplayerFinishShowChatButtonItems[i]) {
					MultiplayerFinishShowChatButtonItems[i].renderer.enabled = !MultiplayerFinishShowChatButtonItems[i].renderer.enabled;
					show = MultiplayerFinishShowChatButtonItems[i].renderer.enabled;
				}
			blinkMultiplayerShowChatButtonsTime = UnityEngine.Time.time + ((!show) ? 0.5f : 0.8f);
			if (show) {
				blinkMultiplayerShowChatButtonsCount -= 1;
				if (blinkMultiplayerShowChatButtonsCount == 0)
					blinkMultiplayerShowChatButtonsTime = 0;
			}
		}
		if (scrolledChatLines.Count == 0)
			return;
		if (chatLines.Length == 0)
			return;
		// A deferred refill also restarts the scroll timer, so a new message stays on screen for a
		// full interval.
		if (updateChatLines && inst.chatLines[0].gameObject.activeInHierarchy) {
			updateChatLines = false;
			FillChatLines();
			lastChatScrollSpeedTime = UnityEngine.Time.time;
		}
		// The timer advances even while the lines are hidden, so hidden time does not pile up
		// scroll steps. With the default 2 s and a queue of 4, the queue empties after about 8 s
		// of visible time.
		if (UnityEngine.Time.time - lastChatScrollSpeedTime > chatScrollSpeed) {
			lastChatScrollSpeedTime = UnityEngine.Time.time;
			if (inst.chatLines[0].gameObject.activeInHierarchy) {
				scrolledChatLines.RemoveAt(0);
				FillChatLines();
			}
		}
	}

	/// <summary>
	/// ChatScreenKeyboard.PrepareWrappedChatLines fills widelines from the queue, using the first
	/// chat line and the line count. At most chatLines.Length entries are copied, and any remaining
	/// lines are blanked.
	/// </summary>
	public virtual void FillChatLines()
	{
		if (!MultiplayerGame.instance)
			return;
		if (chatLines.Length == 0)
			return;
		var i = 0;
		var widelines = new List<string>();
		ChatScreenKeyboard.PrepareWrappedChatLines(chatLines[0], chatLines.Length, scrolledChatLines, widelines);
		for (i = 0; i < widelines.Count; i++) {
			if (i >= chatLines.Length)
				break;
			chatLines[i].text = widelines[i];
		}
		while (i < chatLines.Length) {
			chatLines[i].text = string.Empty;
			i++;
		}
	}

	/// <summary>
	/// In a base or town, the button depends on a saved setting. Elsewhere it shows only while
	/// timeScale is below 0.1.
	/// </summary>
	public virtual void GameCondition_CanShowScreenshotButton(GameConditionResult result)
	{
		if (Player.IsInBaseOrTown()) {
			if (MUI_data.Get(eCheck.c_screenshot_button_in_base))
				result.result = true;
		} else {
			if (UnityEngine.Time.timeScale < 0.1f)
				result.result = true;
		}
	}

	/// <summary>
	/// The UI is hidden and the coroutine waits one frame plus end of frame, so the capture
	/// excludes the UI. The 0.5 s delay before showing the UI again uses DateTime, because scaled
	/// waits would stall when timeScale is near 0, which is when the button is offered outside a
	/// base.
	/// </summary>
	public virtual IEnumerator OnTakeScreenshot()
	{
		if (!captureAndSave || !((CaptureAndSave)captureAndSave.GetComponent(typeof(CaptureAndSave)))) {
			UnityEngine.Debug.Log("Screenshot: CaptureAndSave not found");
			yield break;
		}
		UnityEngine.Debug.Log("Screenshot: Start time=" + UnityEngine.Time.unscaledTime);
		IngameUI.Hide();
		yield return null;
		yield return new UnityEngine.WaitForEndOfFrame();
		// Capture exceptions are caught, so the UI is always shown again afterwards; only a
		// capture that did not throw is reported as saved.
		bool saved = true;
		try {
			((CaptureAndSave)captureAndSave.GetComponent(typeof(CaptureAndSave))).CaptureAndSaveToAlbum();
		} catch (Exception) {
			saved = false;
		}
		yield return new UnityEngine.WaitForEndOfFrame();
		var next = DateTime.Now.AddSeconds(0.5f);
		while (DateTime.Now < next)
			yield return null;
		IngameUI.Show();
		if (saved) Message.Show(Trl.Get("tScreenshotSaved"), 3);
		UnityEngine.Debug.Log("Screenshot: end=" + UnityEngine.Time.unscaledTime);
	}

	/// <summary>
	/// Only logs; the capture outcome shown to the player comes from OnTakeScreenshot.
	/// </summary>
	public virtual void OnScreenshotError(string error)
	{
		UnityEngine.Debug.Log("Screenshot: OnScreenshotError " + error + " time=" + UnityEngine.Time.unscaledTime);
	}

	public virtual void OnScreenshotSuccess(string msg)
	{
		UnityEngine.Debug.Log("Screenshot: OnScreenshotSuccess " + msg + " time=" + UnityEngine.Time.unscaledTime);
	}

	/// <summary>
	/// Two-step confirmation. The second box uses the replaced yes/no button set.
	/// </summary>
	public virtual void OnDeleteSave()
	{
		MessageBox("tDeleteSaveWarningInfo1", true, new BoolCallback(OnDeleteSaveConfirm1));
	}

	public virtual void OnDeleteSaveConfirm1(bool yes)
	{
		if (yes)
			StartCoroutine_Auto(MessageBoxNoTranslate3(Trl.Get("tDeleteSaveWarningInfo2"), true, new BoolCallback(OnDeleteSaveConfirm2), false, true, true));
	}

	public virtual void OnDeleteSaveConfirm2(bool yes)
	{
		if (yes) {
			// The main menu load is requested before the save is cleared.
			UnityEngine.Application.LoadLevel(LoadingLevel.levelMainMenu);
			Player.ClearSavegame();
		}
	}

	public virtual void OnShowFreeCameraHelpTouch()
	{
		MessageBoxNoTranslate(Trl.Get("tFreeCameraHelpTouch"), false, null, false, true);
	}

	public virtual void OnShowFreeCameraHelpKbd()
	{
		MessageBoxNoTranslate(Trl.Get("tFreeCameraHelpKbd"), false, null, false, true);
	}

	/// <summary>
	/// Adapts an Action&lt;bool&gt; to Boo.Lang.ICallable so C# methods can be stored as
	/// messageBoxCallback. Call expects a bool in args[0], which the message box button handlers
	/// always pass.
	/// </summary>
	private sealed class BoolCallback : Boo.Lang.ICallable
	{
		private readonly Action<bool> handler;

		public BoolCallback(Action<bool> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler((bool)args[0]);
			return null;
		}
	}
}
