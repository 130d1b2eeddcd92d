using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start, which the given code lacks. Register() tells the engine stand-in the scenes, the prefabs
/// and the art placeholders the code loads. A scene builder makes the real classes the scene holds; the
/// fields a scene would set get blank placeholders (Fill). In the game scene this component starts the
/// game once the scene's Awake and OnEnable have run (Party.Awake among them): Player.Init, the map
/// enabled once so it collects its locations (then hidden until the map button), Player.StartMission.
/// </summary>
[Serializable]
public class GameStart : MonoBehaviour
{
	// Fields a scene sets in a particular way: "Class.field=n" gives an array n blank entries (n > 0),
	// "Class.field=0" a single object that starts inactive (a window the code opens later), "=-1" a
	// field the code sets itself, left empty.
	const string Shapes =
		"Party.flag=46 ShipControl.zoomOnOffScreen=2 ShipControl.deadAngleMeter=3 ShipControl.deadAngleMaterial=1 " +
		"ShipControl.batteryInfo=4 ShipControl.batteryPos=4 ShipControl.rangeIconMaterial=4 ShipControl.ammoButtonMaterial=5 " +
		"ShipControl.ammoText=5 ShipControl.extraText=6 " +
		"Map.particlePrefab=3 Mission_UI.MultiplayerFinishMissionTexts=13 Mission_UI.MultiplayerFinishMissionVictoryLabels=2 " +
		"Radar.prefab=4 Radar.deadAngle=2 Radar_on_sea.prefab=6 Radar_on_sea.iconFort=-1 koloSterowe.arrows=2 " +
		"Mission_UI.noMapButton=0 Mission_UI.noMapPortButton=0 " +
		"BuildingsManager.building=13 Window_Overview.prod=6 " +
		"Pirates.text=7 Pirates.flag=7 Window_UI_change_SP.text=5 Window_RepairKit.text=8 " +
		"MusicManager.clipMenu=2 MusicManager.clipExploration=2 MusicManager.clipBattle=2 " +
		"MultiplayerSession.infoScreen=0 MultiplayerSession.startScreen=0 MultiplayerSession.playerScoreScreen=0 " +
		"MultiplayerSession.leaderboardsScreen=0 MultiplayerSession.settingsScreen=0 MultiplayerSession.startGameScreen=0 " +
		"MultiplayerSession.waitForQuickStartScreen=0 MultiplayerSession.manualLaunchSessionScreen=0 " +
		"MultiplayerSession.manualSessionsListScreen=0 MultiplayerSession.selectShipsScreen=0 MultiplayerSession.shopWindow=0 " +
		"MultiplayerLeaderboardsScreen.positionsValues=10 MultiplayerLeaderboardsScreen.playerNamesValues=10 " +
		"MultiplayerLeaderboardsScreen.pointsValues=10 MultiplayerLeaderboardsScreen.gamesCntValues=10 " +
		"ChatScreenKeyboard.chatLines=8 Mission_UI.chatLines=4 " +
		"MultiplayerManualLaunchSessionScreen.playersTexts=4 MultiplayerManualLaunchSessionScreen.playersShipsTexts=4 " +
		"MultiplayerManualLaunchSessionScreen.playersTeamAButtons=4 MultiplayerManualLaunchSessionScreen.playersTeamBButtons=4";

	static readonly Dictionary<string, int> shape = new Dictionary<string, int>();
	static readonly Type[] runtimeOnly = { typeof(Ship), typeof(Fort), typeof(Location) };
	static Map map;

	public static void Register()
	{
		foreach (string s in Shapes.Split(' '))
			shape[s.Split('=')[0]] = int.Parse(s.Split('=')[1]);
		Engine.RegisterScene(LoadingLevel.levelMainMenu, BuildMainMenu);
		Engine.RegisterScene(LoadingLevel.levelGame, BuildSea);
		Engine.RegisterScene("TreasureIsland", BuildTreasureIsland);
		Engine.RegisterScene(LoadingLevel.levelMultiplayer, BuildLobby);

		Engine.RegisterPlaceholderType("Materials/", typeof(Material));
		Engine.RegisterPlaceholderType("Area/UI_mapicon", typeof(Material));
		Engine.RegisterPlaceholderType("cargo/", typeof(Material));
		Engine.RegisterPrefab("cargo/cargo_icon", () => Prefab("cargo_icon", typeof(Renderer), typeof(ScenePlaceholder),
			Obj("Text", null, typeof(TextMesh)), Obj("Price", null, typeof(TextMesh))));
		Engine.RegisterPrefab("CaptureAndSave/CaptureAndSave", () => Prefab("CaptureAndSave", typeof(CaptureAndSave)));

		Engine.RegisterPrefab("Area/Area_Mission", AreaMission);
		foreach (string[] fields in Lines("Data/Locations"))
			if (fields[1] == "mission")
				Engine.RegisterPrefab("Area/Area_" + fields[0], AreaMission);
		Engine.RegisterPrefab("Area/Area_Town", () => AreaTown(false));
		Engine.RegisterPrefab("Area/Area_Town_hidden", () => AreaTown(true));
		Engine.RegisterPrefab("Area/Area_base", AreaBase);
		Engine.RegisterPrefab("Area/Area_OpenWorld", () => Prefab("Area_OpenWorld", null, Marker("Start_Player", 0, 0)));
		Engine.RegisterPrefab("Area/Area_Multiplayer", AreaMultiplayer);
		for (int n = 0; n <= MultiplayerConfig.maxMap; n++)
			Engine.RegisterPrefab("Area/Area_Multiplayer_" + n, AreaMultiplayer);
		Engine.RegisterPrefab("Multiplayer/MultiplayerGame", () =>
		{
			GameObject go = Prefab("MultiplayerGame", typeof(MultiplayerGame));
			MultiplayerGame game = (MultiplayerGame)go.GetComponent(typeof(MultiplayerGame));
			game.allowedAreaLimitObject = (GameObject)Resources.Load("Multiplayer/AllowedAreaLimit");
			game.allowedAreaLimitObjectDist = 500;
			return go;
		});

		foreach (string[] fields in Lines("Data/ShipData"))
		{
			int id;
			if (int.TryParse(fields[0], out id))
				Engine.RegisterPrefab("Ships/Ship_" + id, () => ShipPrefab(id));
		}
		string[] balls = { "hull", "sail", "crew", "hull" };
		for (int i = 0; i < 4; i++)
		{
			hpType type = (hpType)Enum.Parse(typeof(hpType), balls[i]);
			float damage = i == 3 ? 25 : 10;
			Engine.RegisterPrefab("Ball_" + (eCargo)i, () => Ball(typeof(CannonBall), type, damage));
		}
		Engine.RegisterPrefab("Ball_Mortar", () => Ball(typeof(CannonBall_Mortar), hpType.hull, 40));
		Engine.RegisterPrefab("Ball_Fort", () => Ball(typeof(CannonBall_Fort), hpType.hull, 10));
		foreach (string b in new[] { "BarrelTrap", "BarrelTrapExtra", "BarrelOil" })
			Engine.RegisterPrefab(b, () =>
			{
				GameObject go = Prefab(b, typeof(BarrelTrap), typeof(SphereCollider));
				((BarrelTrap)go.GetComponent(typeof(BarrelTrap))).oil = b == "BarrelOil";
				return go;
			});
		Engine.RegisterPrefab("FireOnWater", () => Prefab("FireOnWater", typeof(FireOnWater)));
	}

	// In the game scene, once its Awake and OnEnable have run. Init comes before the map, whose OnEnable
	// (and its locations') read Player.job and Player.special, which Init makes on a new game.
	public virtual void Start()
	{
		Player.Init();
		map.gameObject.SetActive(true);
		map.gameObject.SetActive(false);
		if (!MultiplayerGame.instance)
			Player.StartMission();
	}

	// In a match, once MultiplayerGame has the level loaded (AfterLoadLevelCallback sends this to every
	// object): the local player's ships, then the other players' and the AI's.
	public virtual void OnNetworkLoadedLevel()
	{
		Player.StartMissionMulti();
		PlayerMulti.StartMission();
	}

	// ---- scenes ----

	static void BuildMainMenu()
	{
		Scene(() =>
		{
			Root("ApplicationSetup MusicManager+AudioSource PlatformCondition ChangedTexture+Renderer CloudSave_Game");
			DiceGame dice = (DiceGame)Obj("DiceGame", null, typeof(DiceGame)).GetComponent(typeof(DiceGame));
			dice.dice = new Dice[2];
			dice.button = new GameObject[2];
			// The dice are thrown from above the table's near end towards +z and come to rest on it.
			Obj("DiceTable", dice.gameObject, typeof(BoxCollider)).transform.localScale = new Vector3(20, 1, 40);
			dice.transform.Find("DiceTable").localPosition = new Vector3(0, -0.5f, 10);
			for (int i = 0; i < 2; i++)
			{
				dice.dice[i] = (Dice)Obj("Dice_" + i, dice.gameObject, typeof(Dice), typeof(Rigidbody), typeof(BoxCollider)).GetComponent(typeof(Dice));
				dice.dice[i].transform.localPosition = new Vector3(i * 2 - 1, 1, 0);
				dice.button[i] = Button("Button_Dice_" + i, dice.gameObject, null, null, dice.gameObject, "HoldDice");
				dice.button[i].AddComponent(typeof(Renderer));
				dice.button[i].SendMessage("MUI_SetParam", i);
			}
			dice.buttonThrow = Button("Button_Throw", dice.gameObject, null, null, dice.gameObject, "Throw");
			dice.buttonThrow2 = Button("Button_Throw2", dice.gameObject, null, null, dice.gameObject, "Throw2");
			dice.buttonClaim = Button("Button_Claim", dice.gameObject, null, null, dice.gameObject, "Claim");
			dice.buttonClose = Button("Button_CloseDice", dice.gameObject, null, new[] { dice.gameObject });
			// The dice are offered once a real day.
			dice.gameObject.SetActive(DailyReward.IsNewDay());
			GameObject cam = UI();
			Obj("MainScreen", cam, null, Obj("Anchor Center", null, null, Obj("Cloud_Status_Text", null, typeof(TextMesh))));
			BuildCloudScreens(cam);
			BuildSettings(cam, null, Obj("Window_KeyboardCustomization", cam, typeof(Window_KeyboardCustomization)), null);
			MUI_click_LoadScene_Progress_Fade play = (MUI_click_LoadScene_Progress_Fade)Obj("Button_Play", cam,
				typeof(MUI_click_LoadScene_Progress_Fade)).GetComponent(typeof(MUI_click_LoadScene_Progress_Fade));
			play.sceneName = LoadingLevel.levelGame;
		});
	}

	// The cloud save's screens in the main menu: the sign-in window (e-mail, password, OK, cancel) that
	// Button_SignIn opens, and the conflict box with both saves' previews and the user's choice.
	static void BuildCloudScreens(GameObject cam)
	{
		GameObject signIn = Obj("CloudSignIn", cam, typeof(CloudSave_SignInScreen));
		CloudSave_SignInScreen signInScreen = (CloudSave_SignInScreen)signIn.GetComponent(typeof(CloudSave_SignInScreen));
		signInScreen.email = Input("email", signIn);
		signInScreen.password = Input("password", signIn);
		Button("Button_SignInOk", signIn, null, null, signIn, "SignIn");
		Button("Button_SignInCancel", signIn, null, new[] { signIn });
		signIn.SetActive(false);
		Button("Button_SignIn", cam, new[] { signIn }, null);

		GameObject box = Obj("CloudConflictMessage", cam, typeof(CloudSave_ConflictScreen));
		CloudSave_ConflictScreen conflict = (CloudSave_ConflictScreen)box.GetComponent(typeof(CloudSave_ConflictScreen));
		conflict.labels = Text("labels", box);
		conflict.localSave = Text("localSave", box);
		conflict.cloudSave = Text("cloudSave", box);
		Button("Button_UseCloudSave", box, null, null, box, "UseCloudSave");
		Button("Button_KeepLocalSave", box, null, null, box, "KeepLocalSave");
		box.SetActive(false);
	}

	static void BuildSea()
	{
		Scene(() =>
		{
			map = null;
			Obj("GameStart", null, typeof(GameStart));
			Root("Party Weather+AudioSource TimeManager+Renderer Quality ChangeResolution TaskManager MissionManagerNew BuildingsManager " +
				"TooltipManager Message Mission_UI ShipControl koloSterowe+BoxCollider Wind_Arrow Radar Radar_on_sea GameIAPShop_Callbacks " +
				"Pause CallbackOnEnable");
			GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(CameraMovement));
			camera.tag = "MainCamera";
			GameObject ui = UI();
			GameObject hud = Obj("IngameUI", ui, typeof(IngameUI));
			((IngameUI)hud.GetComponent(typeof(IngameUI))).window = hud;
			Root("PortName BuyShipButton DicePokerButton+BoxCollider+Renderer NoMapInPort+Renderer+BoxCollider Job_Button New_Task+Renderer", hud);
			GameObject windows = Obj("Windows", ui);
			foreach (Type t in typeof(GameStart).Assembly.GetTypes())
				if ((t.Name.StartsWith("Ship_UI_") || t.Name.StartsWith("Window_")) && t.Name != "Ship_UI_ShipLine" && t.Name != "Ship_UI_Repaint_Color")
					Obj(t.Name, windows, t).SetActive(Array.IndexOf(new[] { "Ship_UI_Abordage", "Ship_UI_Fight", "Ship_UI_Building",
						"Window_BaseUnderSiege", "Window_OpenWorldLocations", "Window_PickupCargo" }, t.Name) >= 0);
			GameObject mapWindow = BuildMap(ui);
			BuildShipWindows(windows, hud);
			BuildWork(windows, hud, mapWindow);
			BuildTradeWindows(windows, hud);

			Mission_UI mui = Find<Mission_UI>();
			mui.chatKeyboard = mui.chatInputKeyboard = ChatKeyboard<MultiplayerGameChatScreenKeyboard>(ui);
			ShipControl sc = Find<ShipControl>();
			// The match chat's button (and its key).
			sc.showKeyboardInputButton = Button("Button_Chat", hud, null, null, mui.gameObject, "OnShowMultiplayerChat");
			((ScenePlaceholder)sc.showKeyboardInputButton.GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(0);
			mui.mapButton = Button("Button_Map", hud, new[] { mapWindow }, new[] { hud });
			sc.showMapButton = mui.mapButton;
			// The map button sits apart on the HUD, behind NoMapInPort's box, which takes its clicks while the hint shows.
			mui.mapButton.transform.localPosition = new Vector3(4, 0, 0);
			NoMapInPort blocker = Find<NoMapInPort>();
			blocker.box = (BoxCollider)blocker.GetComponent(typeof(BoxCollider));
			blocker.transform.localPosition = new Vector3(4, 0, -1);
			sc.hideMapButton = Button("Button_CloseMap", mapWindow, new[] { hud }, new[] { mapWindow });
			Button("Button_Exit", hud, null, null, sc.gameObject, "ExitGame");
			Button("Button_DeleteSave", hud, null, null, mui.gameObject, "OnDeleteSave");
			BuildSeaWindows(windows, hud);
			sc.rangeIcon = Obj("rangeIcon", sc.gameObject, typeof(Renderer), Obj("Follow", null)).transform;
			// The exit warning at sea, whose confirm button leaves for the main menu.
			sc.exitWarning = Obj("ExitWarning", ui, null, Obj("Text", null, typeof(TextMesh), typeof(ScenePlaceholder)));
			sc.exitWarningText = (TextMesh)sc.exitWarning.transform.Find("Text").GetComponent(typeof(TextMesh));
			Button("Button_ExitConfirm", sc.exitWarning, null, new[] { sc.exitWarning }, sc.gameObject, "ExitGameNow");
			Button("Button_ExitCancel", sc.exitWarning, null, new[] { sc.exitWarning });
			sc.exitWarning.SetActive(false);
			// The message box: its text and three button sets, each closing the box and answering Mission_UI.
			GameObject box = Obj("MessageBoxWindow", ui, null, Obj("Text", null, typeof(TextMesh), typeof(ScenePlaceholder)));
			foreach (string b in "Close Yes No Close2 Yes2 No2 Yes3 No3".Split(' '))
				Button("Button" + b, box, null, new[] { box }, mui.gameObject, "OnClickMessageBox" + b.TrimEnd('2', '3'));
			mui.MessageBoxWindow = box;
			box.SetActive(false);
			mui.IngameMessageWindow = Obj("IngameMessageWindow", ui, null, Obj("Anchor Upper_Center", null, null, Obj("Text", null, typeof(TextMesh), typeof(ScenePlaceholder))));
			mui.IngameMessageWindow.SetActive(false);
			// The outcome of a fight: the victory window with its text, the defeat window whose restart
			// button reloads the last save and the sea.
			mui.VictoryWindow = Obj("VictoryWindow", ui);
			mui.victoryText = (TextMesh)Obj("Text", mui.VictoryWindow, typeof(TextMesh)).GetComponent(typeof(TextMesh));
			Button("Button_CloseVictory", mui.VictoryWindow, null, new[] { mui.VictoryWindow });
			mui.DefeatWindow = Obj("DefeatWindow", ui);
			GameObject restart = Button("Button_Restart", mui.DefeatWindow, null, null, mui.gameObject, "RestartMission");
			((MUI_click_LoadScene_Fade)restart.AddComponent(typeof(MUI_click_LoadScene_Fade))).sceneName = LoadingLevel.levelGame;
			// The open world's dock button, shown near a location.
			Window_OpenWorldLocations dock = Find<Window_OpenWorldLocations>();
			dock.button = Button("Button_Dock", dock.gameObject, null, null, dock.gameObject, "SetSail");
			dock.text = (TextMesh)Obj("Text", dock.button, typeof(TextMesh), typeof(ScenePlaceholder)).GetComponent(typeof(TextMesh));
			BuildMatchWindows(ui, mui);
			Find<CallbackOnEnable>().callbackFunction = "";
			Find<Quality>().sea = Obj("sea", Find<Quality>().gameObject, typeof(Renderer), typeof(MeshFilter));
			// The key window, which is also the key help of the keyboard shortcut.
			sc.keyboardHelpScreen = windows.transform.Find("Window_KeyboardCustomization").gameObject;
			BuildSettings(ui, hud, sc.keyboardHelpScreen, Find<Pause>().gameObject);
			// The speed button is the TimeManager itself; the screenshot and reward-video buttons show while
			// Mission_UI's conditions hold.
			ScenePlaceholder speed = (ScenePlaceholder)Find<TimeManager>().gameObject.AddComponent(typeof(ScenePlaceholder));
			speed.target = speed.gameObject;
			speed.function = "ChangeTime";
			Find<TimeManager>().screenshotButton = Condition("ScreenshotButton", hud, mui.gameObject, "CanShowScreenshotButton", "OnTakeScreenshot");
			Condition("RewardForViewAdsButton", hud, mui.gameObject, "CanShowRewardForViewAds", "OnClickRewardForViewAds");
			Obj("FPS_counter", hud, typeof(TextMesh), typeof(FPS_counter));
		});
	}

	// An object showing a button while receiver's GameCondition_<condition> holds; the button sends function to receiver.
	static ShowGameCondition Condition(string name, GameObject parent, GameObject receiver, string condition, string function)
	{
		ShowGameCondition c = (ShowGameCondition)Obj(name, parent, typeof(ShowGameCondition)).GetComponent(typeof(ShowGameCondition));
		c.receiver = receiver;
		c.condition = condition;
		c.objectsToShow = new[] { Button("Button_" + function.Substring(2), c.gameObject, null, null, receiver, function) };
		c.UpdateShow(true);
		return c;
	}

	// The settings window (its Button_Settings under hud, or under ui in the main menu): a slider per
	// volume and graphics setting and a checkbox per option, kept in MUI_data, and the button to the
	// keyboard window, whose shortcut lines are copies of its first line. In game the window pauses.
	static void BuildSettings(GameObject ui, GameObject hud, GameObject keyboard, GameObject pause)
	{
		GameObject settings = Obj("Window_Settings", ui);
		Button("Button_Settings", hud ?? ui, new[] { settings }, hud ? new[] { hud } : null, pause, "PauseOn");
		Button("Button_CloseSettings", settings, hud ? new[] { hud } : null, new[] { settings }, pause, "PauseOff");
		foreach (string n in "Music volSound cRain interfaceSoundEffectsVolume quality slResolution".Split(' '))
		{
			MUI_Slider slider = (MUI_Slider)Obj("Slider_" + n, settings, typeof(MUI_Slider)).GetComponent(typeof(MUI_Slider));
			slider.isSetting = true;
			slider.setting = (eSlider)Enum.Parse(typeof(eSlider), n);
		}
		foreach (eCheck c in Enum.GetValues(typeof(eCheck)))
			((MUI_Check)Obj("Check_" + c, settings, typeof(MUI_Check)).GetComponent(typeof(MUI_Check))).setting = c;
		Button("Button_Keyboard", settings, new[] { keyboard }, new[] { settings });

		Window_KeyboardCustomization keyWindow = (Window_KeyboardCustomization)keyboard.GetComponent(typeof(Window_KeyboardCustomization));
		keyWindow.firstLine = (TextMesh)Button("Line", keyboard, null, null, keyboard, "OnClickShortcut").AddComponent(typeof(TextMesh));
		keyWindow.nextLine = (TextMesh)Obj("NextLine", keyboard, typeof(TextMesh)).GetComponent(typeof(TextMesh));
		keyWindow.nextLine.transform.localPosition = new Vector3(0, -0.5f, 0);
		keyWindow.buttonCloseToSettings = Button("Button_CloseToSettings", keyboard, new[] { settings }, new[] { keyboard });
		keyWindow.buttonCloseToIngame = Button("Button_CloseToIngame", keyboard, hud ? new[] { hud } : null, new[] { keyboard }, pause, "PauseOff");
		Button("Button_ResetKeys", keyboard, null, null, keyboard, "OnClickReset");
		keyboard.SetActive(false);
		settings.SetActive(false);
	}

	// The world map: the map parts under the scroll, the locations of the world data on them, and the
	// map window's own buttons and texts that Location.Click finds by name.
	static GameObject BuildMap(GameObject ui)
	{
		GameObject window = Obj("Map", ui, typeof(Map), typeof(LockGameInput));
		map = (Map)window.GetComponent(typeof(Map));
		map.scroll = (MUI_Scroll)Obj("Scroll", window, typeof(MUI_Scroll)).GetComponent(typeof(MUI_Scroll));
		map.textLocation = Obj("TextLocation", window, typeof(TextMesh));
		map.cargoIcon = Obj("CargoIcon", window, typeof(Renderer));
		var parts = new List<GameObject>();
		int islands = 0;
		foreach (string[] fields in Lines("Data/Locations"))
		{
			int part = int.Parse(fields[3]);
			while (parts.Count <= part)
				parts.Add(Obj("MapPart_" + parts.Count, map.scroll.gameObject));
			string name = fields[1] == "treasureIsland" ? "TreasureIsland_" + ++islands : "Location_" + fields[0];
			Location location = (Location)Obj(name, parts[part], typeof(Location), typeof(Renderer), typeof(BoxCollider)).GetComponent(typeof(Location));
			location.tag = "Location";
			location.area = int.Parse(fields[0]);
			location.type = (eLoc)Enum.Parse(typeof(eLoc), fields[1]);
			location.party = (eParty)Enum.Parse(typeof(eParty), fields[2]);
			location.transform.localPosition = new Vector3((float.Parse(fields[5], CultureInfo.InvariantCulture) + 90) * 1.3f,
				(float.Parse(fields[4], CultureInfo.InvariantCulture) - 8) * 1.37f, 0);
			location.lName = location.type == eLoc.treasureIsland ? "" : Trl.Get("tLocName_" + location.area);
			for (int i = 6; i < fields.Length; i++)
				if (fields[i] == "hidden") location.hiddenTown = true;
				else if (fields[i] == "premium") location.premium = true;
				else location.size = (eLocSize)Enum.Parse(typeof(eLocSize), fields[i]);
		}
		map.mapPart = parts.ToArray();
		// The map lies behind the window's buttons.
		map.scroll.transform.localPosition = new Vector3(0, 0, 1);
		foreach (GameObject p in parts)
			p.SetActive(false);
		foreach (string n in "SetSail SwitchToTown AttackTown".Split(' '))
			Button("Button_" + n + (n == "SetSail" ? "Pivot" : ""), window, null, null, window, n);
		Obj("Button_NoAttackTown", window, typeof(ScenePlaceholder));
		Obj("Checkbox_SailOptimal", window, typeof(ScenePlaceholder));
		Obj("LocationDescription", window, typeof(TextMesh), typeof(ScenePlaceholder));
		Obj("LocationName", window, typeof(TextMesh));
		// The way into the lobby: the multiplayer description (a login notice when signed out) and the
		// enter buttons, which leave the port (Map.StartMulti) and load the lobby.
		GameObject about = Obj("MultiplayerDescriptionWindow", window, typeof(MultiplayerDescriptionWindow));
		MultiplayerDescriptionWindow descriptionWindow = (MultiplayerDescriptionWindow)about.GetComponent(typeof(MultiplayerDescriptionWindow));
		descriptionWindow.description = (TextMesh)Obj("Description", about, typeof(TextMesh), typeof(ScenePlaceholder)).GetComponent(typeof(TextMesh));
		descriptionWindow.description.text = Trl.Get("tMultiplayerStartInfo");
		descriptionWindow.buttonClose = Button("Button_CloseDescription", about, null, new[] { about });
		descriptionWindow.buttonEnter = EnterLobby("Button_EnterMultiplayer", about, window);
		descriptionWindow.buttonCloseNotAvailable = Button("Button_CloseNotAvailable", about, null, new[] { about });
		about.SetActive(false);
		map.buttonMultiplayerDescription = Button("Button_MultiplayerDescription", window, new[] { about }, null);
		map.buttonMultiplayerEnter = EnterLobby("Button_MultiplayerEnter", window, window);
		window.SetActive(false);
		return window;
	}

	// A match's finish window: its close buttons end the match, revenge asks the others for a rematch, the
	// ready box accepts it; the texts of the result are Mission_UI's MultiplayerFinishMissionTexts.
	static void BuildMatchWindows(GameObject ui, Mission_UI mui)
	{
		GameObject finish = Obj("MultiplayerFinishMissionWindow", ui);
		mui.MultiplayerFinishMissionWindow = finish;
		mui.MultiplayerFinishButtonClose = Button("Button_FinishMatch", finish, null, null, mui.gameObject, "OnClickMultiplayerFinishMission");
		mui.MultiplayerFinishButtonClose2 = Button("Button_FinishMatch2", finish, null, null, mui.gameObject, "OnClickMultiplayerFinishMission");
		mui.MultiplayerFinishButtonRevenge = Button("Button_Revenge", finish, null, null, mui.gameObject, "OnClickMultiplayerFinishRevenge");
		mui.MultiplayerFinishButtonRevengeText = (TextMesh)Obj("Text", mui.MultiplayerFinishButtonRevenge, typeof(TextMesh), typeof(Renderer)).GetComponent(typeof(TextMesh));
		mui.MultiplayerFinishButtonRevengeReady = Checkbox("Checkbox_RevengeReady", finish, "OnClickMultiplayerReadyRevenge", mui.gameObject);
		mui.MultiplayerFinishButtonShop = Button("Button_RevengeShop", finish, null, null);
		// The other players of the match, a ban button beside each (it sends its row).
		Window_Multiplayer_Players players = (Window_Multiplayer_Players)ui.transform.Find("Windows/Window_Multiplayer_Players").GetComponent(typeof(Window_Multiplayer_Players));
		players.playersNames = new TextMesh[3];
		players.playersBanButtons = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			players.playersNames[i] = Text("Name_" + i, players.gameObject);
			players.playersBanButtons[i] = Button("Button_Ban_" + i, players.gameObject, null, null, players.gameObject, "OnBanPlayer");
			((ScenePlaceholder)players.playersBanButtons[i].GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(i);
		}
		players.buttonClose = Button("Button_Close", players.gameObject, null, new[] { players.gameObject });
		Button("Button_Window_Multiplayer_Players", ui.transform.Find("IngameUI").gameObject, new[] { players.gameObject }, null);
	}

	// At sea: the boarding window (its boarding button, the other ship's weight in a box of its own that a
	// floating cargo hides, the amount helper with its slider and end button, the buttons of the screen), the
	// boarding fight's button, the sail buttons the keys press, and the repair-kit window opened from the HUD.
	static void BuildSeaWindows(GameObject windows, GameObject hud)
	{
		Ship_UI_Abordage ab = Find<Ship_UI_Abordage>();
		GameObject window = ab.gameObject;
		ab.mainScreen = hud;
		ab.floatingCargoButton = Button("Button_Abordage", window, null, null, window, "Abordage");
		ab.abordageScreen = Obj("abordageScreen", window);
		Texts(ab, ab.abordageScreen, "title name1 name2 weight1 crew1 crew2 cannon1 cannon2");
		ab.weight2 = (TextMesh)Obj("weight2", Obj("Weight2", ab.abordageScreen), typeof(TextMesh), typeof(ScenePlaceholder)).GetComponent(typeof(TextMesh));
		ab.noSpaceWondow = Obj("noSpaceWondow", ab.abordageScreen);
		Button("Button_Close", ab.noSpaceWondow, null, new[] { ab.noSpaceWondow });
		ab.noSpaceWondow.SetActive(false);
		ab.takeAllButton = Button("Button_AbordageTakeAll", ab.abordageScreen, null, null, window, "AbordageTakeAll");
		ab.captureShipButton = Button("Button_AbordageCaptureShip", ab.abordageScreen, null, null, window, "AbordageCaptureShip");
		Button("Button_EndAbordage", ab.abordageScreen, null, null, window, "EndAbordage");
		ab.helper = (CargoHelper)Obj("helper", window, typeof(CargoHelper)).GetComponent(typeof(CargoHelper));
		ab.helper.weightText = (TextMesh)Obj("weightText", Obj("Weight", ab.helper.gameObject), typeof(TextMesh)).GetComponent(typeof(TextMesh));
		MUI_Slider slider = (MUI_Slider)Obj("Slider_x1", ab.helper.gameObject, typeof(MUI_Slider)).GetComponent(typeof(MUI_Slider));
		slider.isSetting = true;
		slider.setting = eSlider.x1;
		Button("Button_End", ab.helper.gameObject, null, null, ab.helper.gameObject, "End");
		ab.helper.gameObject.SetActive(false);

		Ship_UI_Fight fight = Find<Ship_UI_Fight>();
		fight.mainScreen = hud;
		fight.fightButton = Button("Button_StartFight", fight.gameObject, null, null, fight.gameObject, "StartFight");
		fight.fightScreen = Obj("fightScreen", fight.gameObject);
		Texts(fight, fight.fightScreen, "name1 name2 crew1 crew2 state");

		ShipControl sc = Find<ShipControl>();
		string[] sails = { "SailOn SetSail 1", "SailOff SetSail -1", "SailOnBack SetSailBack 1", "SailOffBack SetSailBack -1" };
		foreach (string s in sails)
		{
			string[] b = s.Split(' ');
			GameObject go = Button("Button_" + b[0], sc.gameObject, null, null, sc.gameObject, b[1]);
			go.SendMessage("MUI_SetParam", int.Parse(b[2]));
			typeof(ShipControl).GetField(char.ToLower(b[0][0]) + b[0].Substring(1) + "Button").SetValue(sc, go);
		}

		HudWindows(windows, hud, "Window_RepairKit");
	}

	// Windows under windows, each opened by a HUD button "Button_<window>" that hides the HUD, and closed by its
	// own Button_Close, which shows the HUD again.
	static Dictionary<string, GameObject> HudWindows(GameObject windows, GameObject hud, string names)
	{
		var opened = new Dictionary<string, GameObject>();
		foreach (string n in names.Split(' '))
		{
			opened[n] = windows.transform.Find(n).gameObject;
			Button("Button_" + n, hud, new[] { opened[n] }, new[] { hud });
			Button("Button_Close", opened[n], new[] { hud }, new[] { opened[n] });
		}
		return opened;
	}

	// The named TextMesh fields of a window, on texts inside one of its screens.
	static void Texts(Component window, GameObject screen, string names)
	{
		foreach (string n in names.Split(' '))
			window.GetType().GetField(n).SetValue(window, Obj(n, screen, typeof(TextMesh), typeof(ScenePlaceholder)).GetComponent(typeof(TextMesh)));
	}

	static GameObject EnterLobby(string name, GameObject parent, GameObject map)
	{
		GameObject go = Button(name, parent, null, null, map, "StartMulti");
		((MUI_click_LoadScene_Progress_Fade)go.AddComponent(typeof(MUI_click_LoadScene_Progress_Fade))).sceneName = LoadingLevel.levelMultiplayer;
		return go;
	}

	// The windows of the ships in port: a HUD button "Button_<window>" opens each (hiding the HUD), its
	// Button_Close shows the HUD again, and its buttons send the window's handlers. The paint swatches,
	// the crew buttons, the blueprint build button and the fleet list's row are the templates they use.
	static void BuildShipWindows(GameObject windows, GameObject hud)
	{
		var hudWindows = HudWindows(windows, hud, "Ship_UI_Ships Ship_UI_Repairs Ship_UI_Repaint Ship_UI_Rename Ship_UI_SellShip Ship_UI_Recycle Window_Crew Window_ShipPlans Window_ShipTypes");
		foreach (string n in hudWindows.Keys)
		{
			FieldInfo f = Type.GetType(n).GetField("buttonClose");
			if (f != null)
				f.SetValue(hudWindows[n].GetComponent(n), hudWindows[n].transform.Find("Button_Close").gameObject);
		}

		Ship_UI_Repairs repairs = (Ship_UI_Repairs)hudWindows["Ship_UI_Repairs"].GetComponent(typeof(Ship_UI_Repairs));
		repairs.buttonRepairHull = Button("Button_RepairHull", repairs.gameObject, null, null, repairs.gameObject, "OnRepairHull");
		repairs.buttonRepairSails = Button("Button_RepairSails", repairs.gameObject, null, null, repairs.gameObject, "OnRepairSails");
		repairs.buttonRepairGuns = Button("Button_RepairGuns", repairs.gameObject, null, null, repairs.gameObject, "OnRepairGuns");
		repairs.buttonFullRepair = Button("Button_FullRepair", repairs.gameObject, null, null, repairs.gameObject, "OnFullRepair");

		// Paints: six colours, each a material for the hull parts and the rig, and a sail colour.
		Ship_UI_Repaint paint = (Ship_UI_Repaint)hudWindows["Ship_UI_Repaint"].GetComponent(typeof(Ship_UI_Repaint));
		Color[] colours = { new Color(0.45f, 0.3f, 0.15f), new Color(0.1f, 0.1f, 0.1f), new Color(0.95f, 0.95f, 0.9f),
			new Color(0.6f, 0.1f, 0.1f), new Color(0.1f, 0.2f, 0.5f), new Color(0.85f, 0.7f, 0.2f) };
		paint.hullMaterials = new Material[colours.Length];
		paint.colorButtons = new Ship_UI_Repaint_Color[colours.Length];
		for (int i = 0; i < colours.Length; i++)
		{
			paint.hullMaterials[i] = new Material { name = "Paint_" + i };
			for (int c = 1; c <= 4; c++)
				paint.hullMaterials[i].SetColor("_Color" + c, colours[i]);
			GameObject swatch = Button("Button_Color_" + i, null, null, null, paint.gameObject, "OnSetColor");
			swatch.AddComponent(typeof(Renderer));
			((ScenePlaceholder)swatch.GetComponent(typeof(ScenePlaceholder))).param = swatch;
			paint.colorButtons[i] = (Ship_UI_Repaint_Color)swatch.AddComponent(typeof(Ship_UI_Repaint_Color));
			Obj("Color_" + i, paint.gameObject, null, swatch, Obj("Selection", null, typeof(Renderer))).transform.Find("Selection").gameObject.SetActive(false);
		}
		paint.rigMaterials = paint.hullMaterials;
		paint.sailColors = colours;
		paint.defaultCustomizedColors = colours;
		paint.buttonRepaint = Button("Button_Repaint", paint.gameObject, null, null, paint.gameObject, "OnRepaint");
		Button("Button_NextColorType", paint.gameObject, null, null, paint.gameObject, "OnNextColorType");
		Button("Button_PrevColorType", paint.gameObject, null, null, paint.gameObject, "OnPrevColorType");

		Ship_UI_Rename rename = (Ship_UI_Rename)hudWindows["Ship_UI_Rename"].GetComponent(typeof(Ship_UI_Rename));
		rename.inputName = (MUI_InputText)Obj("inputName", rename.gameObject, typeof(TextMesh), typeof(MUI_InputText)).GetComponent(typeof(MUI_InputText));
		rename.buttonRename = Button("Button_Rename", rename.gameObject, null, null, rename.gameObject, "OnRename");
		Button("Button_GenerateShipName", rename.gameObject, null, null, rename.gameObject, "OnGenerateShipName");

		Button("Button_SellShip", hudWindows["Ship_UI_SellShip"], null, null, hudWindows["Ship_UI_SellShip"], "OnSellShip");
		((Ship_UI_Recycle)hudWindows["Ship_UI_Recycle"].GetComponent(typeof(Ship_UI_Recycle))).buttonRecycle =
			Button("Button_Recycle", hudWindows["Ship_UI_Recycle"], null, null, hudWindows["Ship_UI_Recycle"], "OnRecycle");

		// Hire 1, 10, 100 and dismiss 1, 10, 100; each button's label is the number it would move.
		Window_Crew crew = (Window_Crew)hudWindows["Window_Crew"].GetComponent(typeof(Window_Crew));
		int[] moves = { 1, 10, 100, -1, -10, -100 };
		crew.textB = new TextMesh[6];
		for (int i = 0; i < 6; i++)
		{
			int n = moves[i];
			GameObject b = Button("Button_" + (n > 0 ? "Hire" : "Dismiss") + Mathf.Abs(n), crew.gameObject, null, null, crew.gameObject, "AddCrew");
			((ScenePlaceholder)b.GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(n);
			crew.textB[i] = (TextMesh)b.AddComponent(typeof(TextMesh));
		}

		Window_ShipPlans plans = (Window_ShipPlans)hudWindows["Window_ShipPlans"].GetComponent(typeof(Window_ShipPlans));
		plans.scroller = Obj("scroller", plans.gameObject);
		plans.button = Button("Button_BuildShip", plans.gameObject, null, null, plans.gameObject, "BuildShip");

		ShipsLine((Ship_UI_Ships)hudWindows["Ship_UI_Ships"].GetComponent(typeof(Ship_UI_Ships)));

		// The ship book, opened by the shipyard's BuyShipButton: next and previous ship, buy, close.
		GameObject book = windows.transform.Find("Window_ShipBook").gameObject;
		Then(hud.transform.Find("BuyShipButton").gameObject, new[] { book }, new[] { hud });
		Button("Button_Close", book, new[] { hud }, new[] { book });
		((Window_ShipBook)book.GetComponent(typeof(Window_ShipBook))).buttonBuy = Button("Button_BuyShip", book, null, null, book, "OnBuy");
		((ScenePlaceholder)Button("Button_NextShip", book, null, null, book, "OnNext").GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(1);
		((ScenePlaceholder)Button("Button_PrevShip", book, null, null, book, "OnNext").GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(-1);
	}

	// The fleet list's row (in port and in the lobby's ship picker): name, type, hull, sails, crew, guns,
	// cargo, speed, close-hauled speed, steam or dead angle, tier; buttons sail (shown while it stays in
	// port), keep in port, swap with the row above, no crew; the view button; the hull/sail/crew bars.
	static void ShipsLine(Ship_UI_Ships ships)
	{
		GameObject row = Obj("Line", ships.gameObject, typeof(Ship_UI_ShipLine), typeof(Renderer));
		Ship_UI_ShipLine line = (Ship_UI_ShipLine)row.GetComponent(typeof(Ship_UI_ShipLine));
		line.text = new TextMesh[11];
		for (int i = 0; i < line.text.Length; i++)
			line.text[i] = (TextMesh)Obj("text_" + i, row, typeof(TextMesh)).GetComponent(typeof(TextMesh));
		line.button = new GameObject[4];
		string[] functions = { "SetSail", "StayInPort", "ChangeShipOrder", null };
		for (int i = 0; i < 4; i++)
			line.button[i] = Button("Button_" + (functions[i] ?? "NoCrew"), row, null, null, functions[i] == null ? null : row, functions[i]);
		Button("Button_Center", row, null, null, row, "Center");
		line.bkg = (Renderer)row.GetComponent(typeof(Renderer));
		line.colorNotSelectable = new Color(0.5f, 0.5f, 0.5f, 0.6f);
		line.shipHP = (Ship_HP_bar)Obj("shipHP", row, typeof(Ship_HP_bar), Obj("bar_0", null), Obj("bar_1", null), Obj("bar_2", null)).GetComponent(typeof(Ship_HP_bar));
		line.shipHP.bar = new Transform[3];
		for (int i = 0; i < 3; i++)
			line.shipHP.bar[i] = line.shipHP.transform.GetChild(i);
		ships.lineTemplate = row;
	}

	// The windows of trade and the base, opened and closed as the ship windows are: the cargo shop (its
	// quantity helper with the settings slider and the sell/buy buttons, the manifest switch), the base's
	// buildings (a button per eBuilding sending its name), the building window and the premium shop it
	// opens, skip day, news, allegiance, flag (a button per flag slot), skill point exchange, the overview
	// and the pirate captains.
	static void BuildTradeWindows(GameObject windows, GameObject hud)
	{
		foreach (string n in "ChooseParty ChooseFlag Pirates".Split(' '))
			Obj(n, windows, Type.GetType(n)).SetActive(false);
		var hudWindows = HudWindows(windows, hud, "Ship_UI_Shop Ship_UI_Buildings Ship_UI_SkipDay Window_News ChooseParty ChooseFlag Window_UI_change_SP Window_Overview Pirates");

		Ship_UI_Shop shop = (Ship_UI_Shop)hudWindows["Ship_UI_Shop"].GetComponent(typeof(Ship_UI_Shop));
		shop.helper = Obj("helper", shop.gameObject);
		MUI_Slider slider = (MUI_Slider)Obj("Slider_quantity", shop.helper, typeof(MUI_Slider)).GetComponent(typeof(MUI_Slider));
		slider.isSetting = true;
		slider.setting = eSlider.quantity;
		shop.button = new[] { Button("Button_ProceedSell", shop.helper, null, null, shop.gameObject, "ProceedSell"),
			Button("Button_ProceedBuy", shop.helper, null, null, shop.gameObject, "ProceedBuy"), Obj("icon", shop.helper, typeof(Renderer)) };
		Button("Button_Cancel", shop.helper, null, new[] { shop.helper });
		shop.helper.SetActive(false);
		shop.noSpaceWondow = Obj("noSpaceWondow", shop.gameObject);
		Button("Button_CloseNoSpace", shop.noSpaceWondow, null, new[] { shop.noSpaceWondow });
		shop.noSpaceWondow.SetActive(false);
		shop.nextButton = new[] { Button("Button_NextManifest", shop.gameObject, null, null, shop.gameObject, "NextManifest"),
			Button("Button_PrevManifest", shop.gameObject, null, null, shop.gameObject, "PrevManifest") };

		Ship_UI_Buildings buildings = (Ship_UI_Buildings)hudWindows["Ship_UI_Buildings"].GetComponent(typeof(Ship_UI_Buildings));
		buildings.buildingButtons = new GameObject[(int)eBuilding.num];
		for (int i = 0; i < buildings.buildingButtons.Length; i++)
		{
			GameObject b = Button(((eBuilding)i).ToString(), buildings.gameObject, null, null, buildings.gameObject, "OnClickBuilding");
			b.AddComponent(typeof(Renderer));
			((ScenePlaceholder)b.GetComponent(typeof(ScenePlaceholder))).param = b.name;
			Obj("ProgressEmpty", b, typeof(Renderer));
			Obj("Progress", b, typeof(Renderer));
			buildings.buildingButtons[i] = b;
		}
		buildings.colorDisabled = new Color(0.5f, 0.5f, 0.5f, 1);
		Ship_UI_Building building = (Ship_UI_Building)windows.transform.Find("Ship_UI_Building").GetComponent(typeof(Ship_UI_Building));
		buildings.buildingWindow = building;
		building.hideWindow = buildings.gameObject;
		building.button = Button("Button_Build", building.gameObject, null, null, building.gameObject, "OnBuild");
		building.buttonText = (TextMesh)building.button.AddComponent(typeof(TextMesh));
		building.buttonDemolish = Button("Button_Demolish", building.gameObject, null, null, building.gameObject, "OnDemolish");
		Button("Button_Close", building.gameObject, new[] { buildings.gameObject }, new[] { building.gameObject });
		// The shop (the billing service's window), opened from the HUD and by the locked buildings: rows
		// Item_<n> made from its template, each with a Button_Buy.
		GameObject iap = building.windowShop = Obj("IAPShop", windows);
		HudWindows(windows, hud, "IAPShop");
		iap.SetActive(false);
		GameIAPShop iapShop = (GameIAPShop)iap.AddComponent(typeof(GameIAPShop));
		iapShop.info = Text("Info", iap);
		iapShop.itemTemplate = Obj("Item", iap, Obj("Name", null, typeof(TextMesh)), Obj("Price", null, typeof(TextMesh)));
		Button("Button_Buy", iapShop.itemTemplate, null, null, iap, "OnBuy");
		iapShop.itemTemplate.SetActive(false);

		Ship_UI_SkipDay skip = (Ship_UI_SkipDay)hudWindows["Ship_UI_SkipDay"].GetComponent(typeof(Ship_UI_SkipDay));
		skip.closeButton = hudWindows["Ship_UI_SkipDay"].transform.Find("Button_Close").gameObject;
		((ScenePlaceholder)Button("Button_Skip", skip.gameObject, null, null, skip.gameObject, "Skip").GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(1);
		((ScenePlaceholder)Button("Button_NextDay", hudWindows["Window_News"], null, null, hudWindows["Window_News"], "AddDay").GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(1);
		((ScenePlaceholder)Button("Button_PrevDay", hudWindows["Window_News"], null, null, hudWindows["Window_News"], "AddDay").GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(-1);

		ChooseParty party = (ChooseParty)hudWindows["ChooseParty"].GetComponent(typeof(ChooseParty));
		party.buttonBuy = Button("Button_BuyLetter", party.gameObject, null, null, party.gameObject, "BuyLetter");
		party.buttonFree = Button("Button_Freelancer", party.gameObject, null, null, party.gameObject, "Freelancer");
		// Slot 0 is the own flag, slots 1-23 the flags of the pirates (parties pirate1 .. lastPirate).
		ChooseFlag flag = (ChooseFlag)hudWindows["ChooseFlag"].GetComponent(typeof(ChooseFlag));
		flag.flags = new GameObject[24];
		for (int i = 0; i < flag.flags.Length; i++)
		{
			flag.flags[i] = Button("Button_SetFlag_" + i, flag.gameObject, null, null, flag.gameObject, "SetFlag");
			((ScenePlaceholder)flag.flags[i].GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(i);
		}

		GameObject sp = hudWindows["Window_UI_change_SP"];
		Button("Button_ChangeForRK", sp, null, null, sp, "ChangeForRK");
		Button("Button_ChangeForGold", sp, null, null, sp, "ChangeForGold");
	}

	// Work and progress: a HUD button "Button_<window>" opens the job offer (its Button_Close takes the job),
	// the task window (TaskManager opens it too, hiding the HUD), the treasure map and the tavern's rumours
	// (MissionManager); the window that ends a job on arrival in port (Job_Button's windowEnd).
	static void BuildWork(GameObject windows, GameObject hud, GameObject mapWindow)
	{
		GameObject tavern = Obj("MissionManager", windows);
		tavern.SetActive(false);
		MissionManager rumours = (MissionManager)tavern.AddComponent(typeof(MissionManager));
		var hudWindows = HudWindows(windows, hud, "Window_Job Ship_UI_Tasks Window_TreasureMap MissionManager");
		Then(Button("Button_DontTake", hudWindows["Window_Job"], null, null, hudWindows["Window_Job"], "DontTake"), new[] { hud }, new[] { hudWindows["Window_Job"] });

		GameObject end = Obj("JobEnd", windows);
		Job_Button job = Find<Job_Button>();
		job.windowEnd = end;
		job.textEnd = Text("Text", end);
		Button("Button_Close", end, new[] { hud }, new[] { end });
		end.SetActive(false);

		TaskManager tasks = Find<TaskManager>();
		tasks.windowToOpen = new[] { hudWindows["Ship_UI_Tasks"] };
		tasks.objectToHide = new[] { hud };

		// The map is told where to look before it opens.
		Window_TreasureMap treasure = (Window_TreasureMap)hudWindows["Window_TreasureMap"].GetComponent(typeof(Window_TreasureMap));
		treasure.buttonShowOnMap = Then(Button("Button_ShowOnMap", treasure.gameObject, null, null, treasure.gameObject, "OnShowOnMap"),
			new[] { mapWindow }, new[] { treasure.gameObject });

		// The rumour list (three buttons, each its price and its kind) and the page with what was heard.
		rumours.window = new[] { Obj("Rumors", tavern), Obj("Result", tavern) };
		rumours.text = Text("Text", rumours.window[0]);
		rumours.result = Text("Text", rumours.window[1]);
		rumours.buttons = new TextMesh[3];
		rumours.bText = new TextMesh[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject b = Button("Button_Rumors_" + i, rumours.window[0], null, null, tavern, "Rummors");
			((ScenePlaceholder)b.GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(i);
			rumours.buttons[i] = Text("Price", b);
			rumours.bText[i] = Text("Text", b);
		}
	}

	// A second part of a button: after the button's own message it hides and shows those objects.
	static GameObject Then(GameObject button, GameObject[] show, GameObject[] hide)
	{
		ScenePlaceholder b = (ScenePlaceholder)button.AddComponent(typeof(ScenePlaceholder));
		b.show = show;
		b.hide = hide;
		return button;
	}

	static TextMesh Text(string name, GameObject parent)
	{
		return (TextMesh)Obj(name, parent, typeof(TextMesh), typeof(ScenePlaceholder)).GetComponent(typeof(TextMesh));
	}

	// The treasure island: its grid with the chest and the treasure's mark, the sailor (its arrows and figure are placeholders),
	// the camera following it, and the buttons: turn north/east/south/west (the arrows show the way), walk
	// the way the sailor faces, dig, start again, and back to the ship.
	static void BuildTreasureIsland()
	{
		Scene(() =>
		{
			GameObject island = Obj("TreasureIsland", null);
			GameObject chest = Obj("Chest", island, typeof(Renderer));
			island.SetActive(false);
			TreasureIsland grid = (TreasureIsland)island.AddComponent(typeof(TreasureIsland));
			grid.chest = chest;
			grid.mark = Obj("Mark", island, typeof(Renderer));
			island.SetActive(true);
			GameObject sailor = Obj("IslandSailor", null, typeof(IslandSailor));
			GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(CameraFollow));
			camera.tag = "MainCamera";
			((CameraFollow)camera.GetComponent(typeof(CameraFollow))).target = sailor.transform;
			GameObject ui = UI();
			string[] names = { "North", "East", "South", "West" };
			Vector3[] dirs = { new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(-1, 0, 0) };
			for (int i = 0; i < 4; i++)
			{
				ScenePlaceholder b = (ScenePlaceholder)Button("Button_" + names[i], ui, null, null, sailor, "UpdateDir").GetComponent(typeof(ScenePlaceholder));
				b.param = dirs[i];
			}
			((ScenePlaceholder)Button("Button_Walk", ui, null, null, sailor, "Move").GetComponent(typeof(ScenePlaceholder))).param = Vector3.zero;
			Button("Button_Dig", ui, null, null, sailor, "Dig");
			Button("Button_Restart", ui, null, null, sailor, "Restart");
			((MUI_click_LoadScene_Fade)Obj("Button_BackToShip", ui, typeof(MUI_click_LoadScene_Fade)).GetComponent(typeof(MUI_click_LoadScene_Fade))).sceneName = LoadingLevel.levelGame;
		});
	}

	static void BuildLobby()
	{
		Scene(() =>
		{
			Root("MultiplayerSession");
			UI();
			BuildLobbyScreens((MultiplayerSession)Object.FindObjectOfType(typeof(MultiplayerSession)));
			BuildIdentityScreens((MultiplayerSession)Object.FindObjectOfType(typeof(MultiplayerSession)));
		});
	}

	// The lobby's screens that need more than blanks (the others come from Fill; all start hidden): the
	// session list's line template, the quick start's buttons to join another session, the launch
	// screen's team buttons (a click sends the line), start button and ready checkbox, the LAN checkbox,
	// the ship picker's row and its way back; and the match the session creates.
	static void BuildLobbyScreens(MultiplayerSession s)
	{
		s.multiplayerGamePrefab = (GameObject)Resources.Load("Multiplayer/MultiplayerGame");

		MultiplayerManualSessionsListScreen list = LobbyScreen<MultiplayerManualSessionsListScreen>(s, "manualSessionsListScreen");
		list.firstLine = Button("Line", list.gameObject, null, null, list.gameObject, "OnClickLine");
		list.firstLine.AddComponent(typeof(BoxCollider));
		MultiplayerManualSessionLine line = (MultiplayerManualSessionLine)list.firstLine.AddComponent(typeof(MultiplayerManualSessionLine));
		line.host = Text("host", list.firstLine);
		line.gameType = Text("gameType", list.firstLine);
		line.playerCount = Text("playerCount", list.firstLine);
		line.shipType = Text("shipType", list.firstLine);
		list.nextLine = Obj("NextLine", list.gameObject);
		list.nextLine.transform.localPosition = new Vector3(0, -1, 0);
		list.buttonSearchAgain = Button("Button_SearchAgain", list.gameObject, null, null, list.gameObject, "OnSearchAgain");

		MultiplayerWaitForQuickStartScreen wait = LobbyScreen<MultiplayerWaitForQuickStartScreen>(s, "waitForQuickStartScreen");
		wait.sessionsButtonsTexts = new TextMesh[2];
		for (int i = 0; i < wait.sessionsButtonsTexts.Length; i++)
			wait.sessionsButtonsTexts[i] = Text("Text", Button("Button_OtherSession_" + i, wait.gameObject, null, null, wait.gameObject, "OnJoinOtherSession"));

		MultiplayerManualLaunchSessionScreen launch = LobbyScreen<MultiplayerManualLaunchSessionScreen>(s, "manualLaunchSessionScreen");
		launch.playersTeamAButtons = new GameObject[4];
		launch.playersTeamBButtons = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			launch.playersTeamAButtons[i] = Button("Button_TeamA_" + i, launch.gameObject, null, null, launch.gameObject, "OnClickTeamA");
			launch.playersTeamBButtons[i] = Button("Button_TeamB_" + i, launch.gameObject, null, null, launch.gameObject, "OnClickTeamB");
			((ScenePlaceholder)launch.playersTeamAButtons[i].GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(i);
			((ScenePlaceholder)launch.playersTeamBButtons[i].GetComponent(typeof(ScenePlaceholder))).MUI_SetParam(i);
		}
		launch.startButton = Button("Button_Start", launch.gameObject, null, null, launch.gameObject, "OnStart");
		launch.readyCheckbox = Checkbox("Checkbox_Ready", launch.gameObject, "OnReady");

		MultiplayerStartGameScreen start = LobbyScreen<MultiplayerStartGameScreen>(s, "startGameScreen");
		start.lanOnlyCheckbox = Checkbox("Checkbox_LanOnly", start.gameObject, "OnSwitchLanOnlyGame");

		Ship_UI_Ships ships = LobbyScreen<Ship_UI_Ships>(s, "selectShipsScreen");
		ShipsLine(ships);
		Button("Button_Back", ships.gameObject, null, null, s.gameObject, "OnBackFromSelectShipsScreen");
	}

	// The player's score screen: a row of texts a board, the total first (its label is the scene's own
	// text), then one a tier. The name input of the settings screen. The global chat with its keyboard.
	static void BuildIdentityScreens(MultiplayerSession s)
	{
		MultiplayerPlayerScoreScreen score = LobbyScreen<MultiplayerPlayerScoreScreen>(s, "playerScoreScreen");
		foreach (string f in "tierLabels positionsValues pointsValues gamesCntValues".Split(' '))
		{
			TextMesh[] texts = new TextMesh[ShipData.GetMaxTier() + 1];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = Text(f + "_" + i, score.gameObject);
			typeof(MultiplayerPlayerScoreScreen).GetField(f).SetValue(score, texts);
		}
		score.tierLabels[0].text = "Total";
		LobbyScreen<MultiplayerSettingsScreen>(s, "settingsScreen").playerNameInput = Input("playerNameInput", s.settingsScreen.gameObject);
		MultiplayerGlobalChat chat = (MultiplayerGlobalChat)Obj("globalChat", s.gameObject, typeof(MultiplayerGlobalChat)).GetComponent(typeof(MultiplayerGlobalChat));
		s.globalChat = chat;
		chat.chatKeyboard = chat.chatInputKeyboard = ChatKeyboard<MultiplayerGlobalChatScreenKeyboard>(chat.gameObject);
	}

	// A chat keyboard (one serves both kinds) with its input line; hidden until the chat opens.
	static T ChatKeyboard<T>(GameObject parent) where T : ChatScreenKeyboard
	{
		T k = (T)Obj("chatKeyboard", parent, typeof(T)).GetComponent(typeof(T));
		k.input = Input("input", k.gameObject);
		k.gameObject.SetActive(false);
		return k;
	}

	// A text input showing its text on its own TextMesh.
	static MUI_InputText Input(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent, typeof(TextMesh), typeof(MUI_InputText));
		MUI_InputText input = (MUI_InputText)go.GetComponent(typeof(MUI_InputText));
		input.textMesh = (TextMesh)go.GetComponent(typeof(TextMesh));
		return input;
	}

	static T LobbyScreen<T>(MultiplayerSession s, string field) where T : Component
	{
		GameObject go = Obj(field, s.gameObject, typeof(T));
		go.SetActive(false);
		typeof(MultiplayerSession).GetField(field).SetValue(s, go.GetComponent(typeof(T)));
		return (T)go.GetComponent(typeof(T));
	}

	// A checkbox whose click sends its new state to the window it is on (or target); its label blinks when told.
	static CloudSave_Checkbox Checkbox(string name, GameObject window, string function, GameObject target = null)
	{
		CloudSave_Checkbox c = (CloudSave_Checkbox)Obj(name, window, typeof(CloudSave_Checkbox)).GetComponent(typeof(CloudSave_Checkbox));
		c.target = target ?? window;
		c.function = function;
		Text("Label", c.gameObject);
		return c;
	}

	// The UI camera (CargoHold and the cloud-save UI find it by name) with the screen fader.
	static GameObject UI()
	{
		GameObject cam = Obj("MUI_Camera", null, typeof(Camera));
		Obj("MUI_Fade", cam, typeof(MUI_Fade));
		return cam;
	}

	// Builds a scene, then gives every field of its scripts that is still empty a blank placeholder.
	static void Scene(Action build)
	{
		var before = new HashSet<GameObject>(Engine.AllGameObjects);
		build();
		foreach (GameObject go in Engine.AllGameObjects)
			if (!before.Contains(go) && go.transform.parent == null)
				Wire(go, true);
	}

	// Objects named after their classes, each carrying that class and the engine components after
	// its "+" ("MusicManager+AudioSource").
	static void Root(string classes, GameObject parent = null)
	{
		foreach (string entry in classes.Split(' '))
		{
			string[] parts = entry.Split('+');
			GameObject go = Obj(parts[0], parent, Type.GetType(parts[0]));
			for (int i = 1; i < parts.Length; i++)
				go.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + parts[i]));
		}
	}

	static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	// A button: a click hides and shows those objects, then sends function to target.
	static GameObject Button(string name, GameObject parent, GameObject[] show, GameObject[] hide, GameObject target = null, string function = null)
	{
		GameObject go = Obj(name, parent, typeof(ScenePlaceholder));
		ScenePlaceholder b = (ScenePlaceholder)go.GetComponent(typeof(ScenePlaceholder));
		b.show = show;
		b.hide = hide;
		b.target = target;
		b.function = function;
		return go;
	}

	// ---- prefabs ----

	static GameObject AreaMission()
	{
		GameObject go = Prefab("Area_Mission", typeof(Location_GenerateIsland),
			Marker("Start_Player", 0, -300), Marker("Start_Enemy", 0, 300), Marker("Start_Cargo", 0, 0), Obj("Island", null, typeof(ScenePlaceholder)),
			Obj("Wreck", null, typeof(Wreck)));
		// A wreck off the island, out of looting reach of every start the island leaves the player.
		go.transform.Find("Wreck").localPosition = new Vector3(0, 0, 450);
		Location_GenerateIsland generator = (Location_GenerateIsland)go.GetComponent(typeof(Location_GenerateIsland));
		generator.island = go.transform.Find("Island").gameObject;
		generator.startPlayer = go.transform.Find("Start_Player");
		generator.startEnemy = go.transform.Find("Start_Enemy");
		generator.startCargo = go.transform.Find("Start_Cargo");
		return go;
	}

	// A match's sea: its bounds and the start markers of the players' parties and of the AI enemy.
	static GameObject AreaMultiplayer()
	{
		return Prefab("Area_Multiplayer", null, Marker("Area_Min", -1500, -1500), Marker("Area_Max", 1500, 1500),
			Marker("Start_Enemy", 0, 600), Marker("Start_netPlayer1", -600, -400), Marker("Start_netPlayer2", 600, -400),
			Marker("Start_netPlayer3", -600, 400), Marker("Start_netPlayer4", 600, 400));
	}

	// A town: the island, the fort the town attack has to destroy, and the start markers.
	static GameObject AreaTown(bool hidden)
	{
		GameObject go = Prefab(hidden ? "Area_Town_hidden" : "Area_Town", typeof(Location_GenerateTownIsland),
			Marker("Start_Player", 0, -400), Marker("Start_Enemy", 0, 200), Marker("Start_Player_AttackBase", 0, 500),
			Marker("Start_ShipBook", 300, -400), Obj("Island", null, typeof(ScenePlaceholder)),
			Cannons("FortGenerator", typeof(FortGenerator), 3));
		Location_GenerateTownIsland generator = (Location_GenerateTownIsland)go.GetComponent(typeof(Location_GenerateTownIsland));
		generator.island = go.transform.Find("Island").gameObject;
		generator.hmap = new Texture[] { new Texture() };
		generator.startPlayer = go.transform.Find("Start_Player");
		generator.startEnemy = go.transform.Find("Start_Enemy");
		generator.startPlayerAttack = go.transform.Find("Start_Player_AttackBase");
		generator.fort = (FortGenerator)go.transform.Find("FortGenerator").GetComponent(typeof(FortGenerator));
		return go;
	}

	static GameObject AreaBase()
	{
		GameObject go = Prefab("Area_base", typeof(Location_GenerateBase),
			Marker("Start_Player", 0, -400), Marker("Start_Enemy", 0, 200), Marker("Start_Player_AttackBase", 0, 500),
			Marker("Start_ShipBook", 300, -400), Obj("Island", null, typeof(ScenePlaceholder)),
			Obj("BaseFort", null, typeof(BaseFort), Cannons("Fort_1", null, 2), Cannons("Fort_2", null, 3), Cannons("Fort_3", null, 4)));
		Location_GenerateBase generator = (Location_GenerateBase)go.GetComponent(typeof(Location_GenerateBase));
		generator.island = go.transform.Find("Island").gameObject;
		generator.hmap = new Texture[] { new Texture() };
		generator.startPlayer = go.transform.Find("Start_Player");
		generator.startEnemy = go.transform.Find("Start_Enemy");
		generator.startPlayerAttack = go.transform.Find("Start_Player_AttackBase");
		BaseFort fort = (BaseFort)go.transform.Find("BaseFort").GetComponent(typeof(BaseFort));
		fort.fort = new GameObject[3];
		for (int i = 0; i < 3; i++)
			fort.fort[i] = fort.transform.GetChild(i).gameObject;
		return go;
	}

	// A fort (level): its cannons in a row facing the sea, each a gun emplacement mortar shells hit.
	static GameObject Cannons(string name, Type script, int n)
	{
		GameObject go = Obj(name, null, script);
		go.transform.localPosition = new Vector3(0, 0, 100);
		for (int i = 0; i < n; i++)
		{
			GameObject c = Obj("CannonFort_" + i, go, typeof(CannonFort), typeof(Renderer), typeof(BoxCollider));
			c.transform.localPosition = new Vector3(i * 20 - n * 10, 5, 0);
			((BoxCollider)c.GetComponent(typeof(BoxCollider))).size = new Vector3(12, 10, 12);
		}
		return go;
	}

	// A ship of one type: hull (its mesh as long as the type's tier makes it), batteries right, front and
	// back (Ship makes the left one), sails fore and aft, a mortar, the barrel spot, and the hit zones under
	// the hull (two levels below the ship, where ShipControl.CastFire looks). The hull zone reaches from below
	// the water to above the gun deck, which balls cross on their way; the narrower sail zone stands over it.
	static GameObject ShipPrefab(int id)
	{
		ShipDataElement data = ShipData.Get(id);
		float length = 16 + 6 * (data ? ShipData.tier[(int)data.type] : 0), width = length / 3.5f, height = length / 4;
		GameObject hullMesh = Obj("HullForDestruction", null, typeof(Renderer), typeof(MeshFilter));
		((MeshFilter)hullMesh.GetComponent(typeof(MeshFilter))).mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(width / 2, height, length)) };
		GameObject go = Prefab("Ship_" + id, typeof(Ship), typeof(Rigidbody), typeof(ShipAI), typeof(AudioSource),
			Obj("Hull", null, null, Obj("Head", null, typeof(Renderer)), hullMesh,
				Zone("ColHull", hpType.hull, new Vector3(width, height * 1.75f, length * 0.8f), 0, height * 0.375f, false),
				Zone("ColBow", hpType.hull, new Vector3(width * 0.6f, height * 1.75f, length * 0.2f), length * 0.4f, height * 0.375f, false),
				Zone("ColSail", hpType.sail, new Vector3(width * 0.5f, height * 2, length * 0.8f), 0, height * 2.25f, true)),
			Battery(batteryDirection.right, width / 2, 0, length * 0.6f), Battery(batteryDirection.front, 0, length / 2, width),
			Battery(batteryDirection.back, 0, -length / 2, width),
			Obj("Sail_front", null, typeof(Sail), typeof(Renderer)), Obj("Sail_back", null, typeof(Sail), typeof(Renderer)),
			Obj("Mortar", null, typeof(Mortar)), Obj("BarrelPos", null, typeof(Renderer)), Obj("Boat", null, typeof(Boat)));
		go.transform.Find("Sail_front").localPosition = new Vector3(0, height * 1.5f, length / 4);
		go.transform.Find("Sail_back").localPosition = new Vector3(0, height * 1.5f, -length / 4);
		go.transform.Find("BarrelPos").localPosition = new Vector3(0, 1, -length / 2 - 2);
		Ship ship = (Ship)go.GetComponent(typeof(Ship));
		ship.hull = go.transform.Find("Hull");
		ship.hullForDestruction = (Renderer)hullMesh.GetComponent(typeof(Renderer));
		ship.barrelPos = go.transform.Find("BarrelPos");
		((Rigidbody)go.GetComponent(typeof(Rigidbody))).useGravity = false;
		return go;
	}

	static GameObject Battery(batteryDirection dir, float x, float z, float size)
	{
		GameObject go = Obj("Battery_" + dir, null, typeof(CannonBattery));
		go.transform.localPosition = new Vector3(x, 2, z);
		CannonBattery b = (CannonBattery)go.GetComponent(typeof(CannonBattery));
		b.dir = dir;
		b.size = size;
		return go;
	}

	static GameObject Zone(string tag, hpType type, Vector3 size, float z, float y, bool trigger)
	{
		GameObject go = Obj(tag, null, typeof(BoxCollider), typeof(Ship_Collision));
		go.tag = tag;
		go.transform.localPosition = new Vector3(0, y, z);
		BoxCollider box = (BoxCollider)go.GetComponent(typeof(BoxCollider));
		box.size = size;
		box.isTrigger = trigger;
		((Ship_Collision)go.GetComponent(typeof(Ship_Collision))).type = type;
		return go;
	}

	static GameObject Ball(Type script, hpType type, float damage)
	{
		GameObject go = Obj("Ball", null, script, typeof(Rigidbody), typeof(SphereCollider));
		((SphereCollider)go.GetComponent(typeof(SphereCollider))).isTrigger = true;
		FieldInfo typeField = script.GetField("type"), damageField = script.GetField("damage"), colliderField = script.GetField("sc");
		if (typeField != null) typeField.SetValue(go.GetComponent(script), type);
		if (colliderField != null) colliderField.SetValue(go.GetComponent(script), go.GetComponent(typeof(SphereCollider)));
		damageField.SetValue(go.GetComponent(script), damage);
		Wire(go, false);
		return go;
	}

	// A start marker, tagged with its own name, at (x, 0, z).
	static GameObject Marker(string tag, float x, float z)
	{
		GameObject go = Obj(tag, null);
		go.tag = tag;
		go.transform.localPosition = new Vector3(x, 0, z);
		return go;
	}

	// A prefab root with its scripts and children; called inside the engine's asset build, then filled.
	static GameObject Prefab(string name, Type script, params object[] more)
	{
		var types = new List<Type>();
		var children = new List<GameObject>();
		if (script != null) types.Add(script);
		foreach (object o in more)
			if (o is Type) types.Add((Type)o);
			else children.Add((GameObject)o);
		GameObject go = Obj(name, null, types.ToArray());
		foreach (GameObject c in children)
			c.transform.parent = go.transform;
		Wire(go, false);
		return go;
	}

	// ---- objects and placeholders ----

	// An object under parent carrying the given scripts (null entries skipped) and, after them, children.
	static GameObject Obj(string name, GameObject parent, params object[] parts)
	{
		GameObject go = new GameObject(name);
		if (parent)
			go.transform.parent = parent.transform;
		foreach (object p in parts)
			if (p is Type)
				go.AddComponent((Type)p);
			else if (p is GameObject)
				((GameObject)p).transform.parent = go.transform;
		return go;
	}

	// Fills the empty fields of every script of go and its children (see Fill).
	static void Wire(GameObject go, bool scene)
	{
		foreach (Component c in go.GetComponentsInChildren(typeof(MonoBehaviour)))
			if (c.gameObject == go && !(c is ScenePlaceholder))
				Fill(c, scene);
		foreach (Transform child in go.transform)
			Wire(child.gameObject, scene);
	}

	// Gives each empty public or [SerializeField] field of c whose type is an engine object, or an array
	// of one, a blank placeholder: a script of the scene of that type if there is one, else a child
	// object named after the field carrying the type, a renderer and a ScenePlaceholder (art gets a
	// blank asset). Arrays are empty unless Shapes sizes them; an object is active unless Shapes says.
	static void Fill(Component c, bool scene)
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null
					|| !typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || Array.IndexOf(runtimeOnly, ft) >= 0)
					continue;
				int n;
				bool shaped = shape.TryGetValue(t.Name + "." + f.Name, out n);
				if (n < 0)
					continue;
				if (f.FieldType.IsArray)
				{
					Array a = Array.CreateInstance(ft, n);
					for (int i = 0; i < n; i++)
						a.SetValue(Blank(ft, f.Name + "_" + i, c, true, scene), i);
					f.SetValue(c, a);
				}
				else
					f.SetValue(c, Blank(ft, f.Name, c, !shaped, scene));
			}
	}

	static Object Blank(Type type, string name, Component owner, bool active, bool scene)
	{
		if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
		{
			try { return (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return null; }
		}
		if (scene && (typeof(MonoBehaviour).IsAssignableFrom(type) || type == typeof(Camera)))
			foreach (GameObject o in Engine.AllGameObjects)
				if (o.GetComponent(type))
					return o.GetComponent(type);
		GameObject go = Obj(name, owner.gameObject, typeof(ScenePlaceholder), typeof(Renderer));
		go.SetActive(active);
		if (type == typeof(GameObject))
			return go;
		return go.GetComponent(type) ?? go.AddComponent(type);
	}

	// The words of each line of a data file under Resources, without comments and empty lines.
	static IEnumerable<string[]> Lines(string path)
	{
		foreach (string line in ((TextAsset)Resources.Load(path)).text.Split('\n'))
			if (!line.StartsWith("#") && line.Trim().Length > 0)
				yield return line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
	}
}
