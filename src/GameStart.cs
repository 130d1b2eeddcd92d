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
		"Mission_UI.noMapButton=0 Mission_UI.noMapPortButton=0 ShipControl.keyboardHelpScreen=0 IslandSailor.windowEnd=0 " +
		"Ship_UI_Abordage.helper=0 Ship_UI_Shop.helper=0 " +
		"MultiplayerSession.infoScreen=0 MultiplayerSession.startScreen=0 MultiplayerSession.playerScoreScreen=0 " +
		"MultiplayerSession.leaderboardsScreen=0 MultiplayerSession.settingsScreen=0 MultiplayerSession.startGameScreen=0 " +
		"MultiplayerSession.waitForQuickStartScreen=0 MultiplayerSession.manualLaunchSessionScreen=0 " +
		"MultiplayerSession.manualSessionsListScreen=0 MultiplayerSession.selectShipsScreen=0 MultiplayerSession.shopWindow=0 " +
		"MultiplayerLeaderboardsScreen.positionsValues=10 MultiplayerLeaderboardsScreen.playerNamesValues=10 " +
		"MultiplayerLeaderboardsScreen.pointsValues=10 MultiplayerLeaderboardsScreen.gamesCntValues=10 " +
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
		foreach (string[] w in Lines("Data/Locations"))
			if (w[1] == "mission")
				Engine.RegisterPrefab("Area/Area_" + w[0], AreaMission);
		Engine.RegisterPrefab("Area/Area_Town", () => AreaTown(false));
		Engine.RegisterPrefab("Area/Area_Town_hidden", () => AreaTown(true));
		Engine.RegisterPrefab("Area/Area_base", AreaBase);
		Engine.RegisterPrefab("Area/Area_OpenWorld", () => Prefab("Area_OpenWorld", null, Marker("Start_Player", 0, 0)));
		Engine.RegisterPrefab("Area/Area_Multiplayer", AreaMultiplayer);
		for (int n = 0; n <= MultiplayerConfig.maxMap; n++)
			Engine.RegisterPrefab("Area/Area_Multiplayer_" + n, AreaMultiplayer);

		foreach (string[] w in Lines("Data/ShipData"))
		{
			int id;
			if (int.TryParse(w[0], out id))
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
		Player.StartMission();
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
			for (int i = 0; i < 2; i++)
			{
				dice.dice[i] = (Dice)Obj("Dice_" + i, dice.gameObject, typeof(Dice), typeof(Rigidbody)).GetComponent(typeof(Dice));
				dice.button[i] = Obj("Button_Dice_" + i, dice.gameObject, typeof(Renderer), typeof(ScenePlaceholder));
			}
			GameObject cam = UI();
			Obj("MainScreen", cam, null, Obj("Anchor Center", null, null, Obj("Cloud_Status_Text", null, typeof(TextMesh))));
			Obj("CloudConflictMessage", cam).SetActive(false);
			Obj("Window_KeyboardCustomization", cam, typeof(Window_KeyboardCustomization)).SetActive(false);
			MUI_click_LoadScene_Progress_Fade play = (MUI_click_LoadScene_Progress_Fade)Obj("Button_Play", cam,
				typeof(MUI_click_LoadScene_Progress_Fade)).GetComponent(typeof(MUI_click_LoadScene_Progress_Fade));
			play.sceneName = LoadingLevel.levelGame;
		});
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
			Root("PortName BuyShipButton DicePokerButton+BoxCollider+Renderer NoMapInPort+Renderer Job_Button New_Task+Renderer", hud);
			GameObject windows = Obj("Windows", ui);
			foreach (Type t in typeof(GameStart).Assembly.GetTypes())
				if ((t.Name.StartsWith("Ship_UI_") || t.Name.StartsWith("Window_")) && t.Name != "Ship_UI_ShipLine" && t.Name != "Ship_UI_Repaint_Color")
					Obj(t.Name, windows, t).SetActive(Array.IndexOf(new[] { "Ship_UI_Abordage", "Ship_UI_Fight", "Ship_UI_Building",
						"Window_BaseUnderSiege", "Window_OpenWorldLocations", "Window_PickupCargo" }, t.Name) >= 0);
			GameObject mapWindow = BuildMap(ui);

			Mission_UI mui = Find<Mission_UI>();
			ShipControl sc = Find<ShipControl>();
			mui.mapButton = Button("Button_Map", hud, new[] { mapWindow }, new[] { hud });
			sc.showMapButton = mui.mapButton;
			sc.hideMapButton = Button("Button_CloseMap", mapWindow, new[] { hud }, new[] { mapWindow });
			Button("Button_Exit", hud, null, null, sc.gameObject, "ExitGame");
			Button("Button_DeleteSave", hud, null, null, mui.gameObject, "OnDeleteSave");
			Find<Ship_UI_Abordage>().mainScreen = hud;
			Find<Ship_UI_Fight>().mainScreen = hud;
			sc.rangeIcon = Obj("rangeIcon", sc.gameObject, null, Obj("Follow", null)).transform;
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
			Find<CallbackOnEnable>().callbackFunction = "";
			Find<Quality>().sea = Obj("sea", Find<Quality>().gameObject, typeof(Renderer), typeof(MeshFilter));
		});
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
		foreach (string[] w in Lines("Data/Locations"))
		{
			int part = int.Parse(w[3]);
			while (parts.Count <= part)
				parts.Add(Obj("MapPart_" + parts.Count, map.scroll.gameObject));
			string name = w[1] == "treasureIsland" ? "TreasureIsland_" + ++islands : "Location_" + w[0];
			Location l = (Location)Obj(name, parts[part], typeof(Location), typeof(Renderer), typeof(BoxCollider)).GetComponent(typeof(Location));
			l.tag = "Location";
			l.area = int.Parse(w[0]);
			l.type = (eLoc)Enum.Parse(typeof(eLoc), w[1]);
			l.party = (eParty)Enum.Parse(typeof(eParty), w[2]);
			l.transform.localPosition = new Vector3((float.Parse(w[5], CultureInfo.InvariantCulture) + 90) * 1.3f,
				(float.Parse(w[4], CultureInfo.InvariantCulture) - 8) * 1.37f, 0);
			l.lName = l.type == eLoc.treasureIsland ? "" : Trl.Get("tLocName_" + l.area);
			for (int i = 6; i < w.Length; i++)
				if (w[i] == "hidden") l.hiddenTown = true;
				else if (w[i] == "premium") l.premium = true;
				else l.size = (eLocSize)Enum.Parse(typeof(eLocSize), w[i]);
		}
		map.mapPart = parts.ToArray();
		foreach (GameObject p in parts)
			p.SetActive(false);
		foreach (string n in "SetSail SwitchToTown AttackTown".Split(' '))
			Button("Button_" + n + (n == "SetSail" ? "Pivot" : ""), window, null, null, window, n);
		Obj("Button_NoAttackTown", window, typeof(ScenePlaceholder));
		Obj("Checkbox_SailOptimal", window, typeof(ScenePlaceholder));
		Obj("LocationDescription", window, typeof(TextMesh), typeof(ScenePlaceholder));
		Obj("LocationName", window, typeof(TextMesh));
		window.SetActive(false);
		return window;
	}

	static void BuildTreasureIsland()
	{
		Scene(() =>
		{
			GameObject sailor = Obj("IslandSailor", null, typeof(IslandSailor));
			Obj("TreasureIsland", null, typeof(TreasureIsland));
			GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(CameraFollow));
			camera.tag = "MainCamera";
			((CameraFollow)camera.GetComponent(typeof(CameraFollow))).target = sailor.transform;
			UI();
		});
	}

	static void BuildLobby()
	{
		Scene(() =>
		{
			Root("MultiplayerSession");
			UI();
		});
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
		foreach (string c in classes.Split(' '))
		{
			string[] w = c.Split('+');
			GameObject go = Obj(w[0], parent, Type.GetType(w[0]));
			for (int i = 1; i < w.Length; i++)
				go.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + w[i]));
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
			Marker("Start_Player", 0, -300), Marker("Start_Enemy", 0, 300), Marker("Start_Cargo", 0, 0), Obj("Island", null, typeof(ScenePlaceholder)));
		Location_GenerateIsland g = (Location_GenerateIsland)go.GetComponent(typeof(Location_GenerateIsland));
		g.island = go.transform.Find("Island").gameObject;
		g.startPlayer = go.transform.Find("Start_Player");
		g.startEnemy = go.transform.Find("Start_Enemy");
		g.startCargo = go.transform.Find("Start_Cargo");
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
		Location_GenerateTownIsland g = (Location_GenerateTownIsland)go.GetComponent(typeof(Location_GenerateTownIsland));
		g.island = go.transform.Find("Island").gameObject;
		g.hmap = new Texture[] { new Texture() };
		g.startPlayer = go.transform.Find("Start_Player");
		g.startEnemy = go.transform.Find("Start_Enemy");
		g.startPlayerAttack = go.transform.Find("Start_Player_AttackBase");
		g.fort = (FortGenerator)go.transform.Find("FortGenerator").GetComponent(typeof(FortGenerator));
		return go;
	}

	static GameObject AreaBase()
	{
		GameObject go = Prefab("Area_base", typeof(Location_GenerateBase),
			Marker("Start_Player", 0, -400), Marker("Start_Enemy", 0, 200), Marker("Start_Player_AttackBase", 0, 500),
			Marker("Start_ShipBook", 300, -400), Obj("Island", null, typeof(ScenePlaceholder)),
			Obj("BaseFort", null, typeof(BaseFort), Cannons("Fort_1", null, 2), Cannons("Fort_2", null, 3), Cannons("Fort_3", null, 4)));
		Location_GenerateBase g = (Location_GenerateBase)go.GetComponent(typeof(Location_GenerateBase));
		g.island = go.transform.Find("Island").gameObject;
		g.hmap = new Texture[] { new Texture() };
		g.startPlayer = go.transform.Find("Start_Player");
		g.startEnemy = go.transform.Find("Start_Enemy");
		g.startPlayerAttack = go.transform.Find("Start_Player_AttackBase");
		BaseFort fort = (BaseFort)go.transform.Find("BaseFort").GetComponent(typeof(BaseFort));
		fort.fort = new GameObject[3];
		for (int i = 0; i < 3; i++)
			fort.fort[i] = fort.transform.GetChild(i).gameObject;
		return go;
	}

	// A fort (level): its cannons in a row facing the sea, each a target balls and shells hit.
	static GameObject Cannons(string name, Type script, int n)
	{
		GameObject go = Obj(name, null, script);
		go.transform.localPosition = new Vector3(0, 0, 100);
		for (int i = 0; i < n; i++)
			Obj("CannonFort_" + i, go, typeof(CannonFort), typeof(Renderer), typeof(BoxCollider)).transform.localPosition = new Vector3(i * 20 - n * 10, 5, 0);
		return go;
	}

	// A ship of one type: hull (its mesh as long as the type's tier makes it), batteries right, front and
	// back (Ship makes the left one), sails fore and aft, a mortar, the hit zones and the barrel spot.
	static GameObject ShipPrefab(int id)
	{
		ShipDataElement d = ShipData.Get(id);
		float length = 16 + 6 * (d ? ShipData.tier[(int)d.type] : 0), width = length / 3.5f, height = length / 4;
		GameObject hullMesh = Obj("HullForDestruction", null, typeof(Renderer), typeof(MeshFilter));
		((MeshFilter)hullMesh.GetComponent(typeof(MeshFilter))).mesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(width / 2, height, length)) };
		GameObject go = Prefab("Ship_" + id, typeof(Ship), typeof(Rigidbody), typeof(ShipAI), typeof(AudioSource),
			Obj("Hull", null, null, Obj("Head", null, typeof(Renderer)), hullMesh),
			Battery(batteryDirection.right, width / 2, 0, length * 0.6f), Battery(batteryDirection.front, 0, length / 2, width),
			Battery(batteryDirection.back, 0, -length / 2, width),
			Obj("Sail_front", null, typeof(Sail), typeof(Renderer)), Obj("Sail_back", null, typeof(Sail), typeof(Renderer)),
			Obj("Mortar", null, typeof(Mortar)), Obj("BarrelPos", null, typeof(Renderer)),
			Zone("ColHull", hpType.hull, new Vector3(width, height, length * 0.8f), 0, 0, false),
			Zone("ColBow", hpType.hull, new Vector3(width * 0.6f, height, length * 0.2f), length * 0.4f, 0, false),
			Zone("ColSail", hpType.sail, new Vector3(width, height * 2, length * 0.8f), 0, height * 1.5f, true));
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
		GameObject go = Prefab("Ball", script, typeof(Rigidbody), typeof(SphereCollider));
		((SphereCollider)go.GetComponent(typeof(SphereCollider))).isTrigger = true;
		FieldInfo t = script.GetField("type"), d = script.GetField("damage");
		if (t != null) t.SetValue(go.GetComponent(script), type);
		d.SetValue(go.GetComponent(script), damage);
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
