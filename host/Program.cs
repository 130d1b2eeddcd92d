// The start's host: it does the engine's part and no more. It runs the engine stand-in, loads the first
// scene, runs frames, prints the texts that active TextMesh objects carry when they change, and turns typed
// lines into a user's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	const int FramesPerStep = 30;
	static readonly Dictionary<TextMesh, string> shown = new Dictionary<TextMesh, string>();

	public static int Main(string[] args)
	{
		Boot();
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Do(line))
				return 0;
		Engine.Quit();
		return 0;
	}

	// Registers the game's scenes and loads the first one.
	public static void Boot()
	{
		shown.Clear();
		GameStart.Register();
		Application.LoadLevel("mainmenu");
		Run(FramesPerStep);
	}

	// One typed line; false once the user quits.
	public static bool Do(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
			return true;
		Console.WriteLine("> " + line);
		string[] words = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
		case "quit":
			// Saves as the game does on its exit to the main menu (in port only), then quits.
			if (Player.initialized && !MultiplayerGame.instance)
				Player.SaveOnExitToMainMenu();
			Engine.Quit();
			return false;
		case "wait":
			Run(words.Length > 1 ? int.Parse(words[1]) : FramesPerStep);
			return true;
		case "show":
			shown.Clear();
			break;
		case "click":
			// The button's SendMessage to its target: "click <object> [Method] [value]"; Method is Click by default.
			GameObject target = Clickable(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "Click");
			if (target)
			{
				if (words.Length > 3)
					target.SendMessage(words[2], Value(words[3]));
				else
					target.SendMessage(words.Length > 2 ? words[2] : "Click");
			}
			break;
		case "dblclick":
			// A double click: two clicks of the object 5 frames (1/6 s) apart.
			GameObject twice = Clickable(words.Length > 1 ? words[1] : "", "Click");
			if (twice)
			{
				twice.SendMessage("Click");
				Run(5);
				twice.SendMessage("Click");
			}
			break;
		case "type":
			GameObject field = Find(words.Length > 1 ? words[1] : "");
			MUI_InputText input = field ? (MUI_InputText)field.GetComponent(typeof(MUI_InputText)) : null;
			if (input)
				input.text = line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim();
			else
				Console.WriteLine("no input field " + (words.Length > 1 ? words[1] : ""));
			break;
		case "key":
			Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			break;
		case "list":
			foreach (GameObject go in Engine.AllGameObjects)
				if (go.activeInHierarchy && (words.Length < 2 || Path(go).IndexOf(words[1], StringComparison.OrdinalIgnoreCase) >= 0))
					Console.WriteLine("  " + Path(go));
			return true;
		default:
			Console.WriteLine("commands: click <object> [Method] [value] | dblclick <object> | type <object> <text> | key <KeyCode> | wait [frames] | list [part] | show | quit");
			return true;
		}
		Run(FramesPerStep);
		return true;
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
			Engine.Frame();
		foreach (GameObject go in Engine.AllGameObjects)
		{
			if (!go.activeInHierarchy)
				continue;
			TextMesh tm = (TextMesh)go.GetComponent(typeof(TextMesh));
			string old;
			if (tm && !string.IsNullOrEmpty(tm.text) && (!shown.TryGetValue(tm, out old) || old != tm.text))
			{
				shown[tm] = tm.text;
				Console.WriteLine("[" + Path(go) + "] " + tm.text.Replace("\n", " / "));
			}
		}
	}

	// An active object by its path ("Map/Locations/Location_101"), its name, or the end of its path;
	// "name#n" is the n-th (from 0) of the active objects of that name, e.g. one of a list's copied lines.
	public static GameObject Find(string name)
	{
		GameObject byEnd = null;
		int hash = name.LastIndexOf('#'), nth = -1;
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
			name = name.Substring(0, hash);
		foreach (GameObject go in Engine.AllGameObjects)
		{
			if (!go.activeInHierarchy)
				continue;
			string path = Path(go);
			if (nth >= 0)
			{
				if ((go.name == name || path.EndsWith("/" + name)) && nth-- == 0)
					return go;
				continue;
			}
			if (path == name)
				return go;
			if (!byEnd && (go.name == name || path.EndsWith("/" + name)))
				byEnd = go;
		}
		if (!byEnd)
			Console.WriteLine("no active object " + name);
		return byEnd;
	}

	// The callbacks that the billing, ads and cloud services call on success: theirs to call, not a click's.
	static readonly string[] serviceCallbacks = { "OnPurchasedItem", "AddSkuFromOtherSource", "OnAddGoldReward", "RewardVideoAdWatchedCallback", "ImportGameSave", "OnImportFromOldCloud" };

	// The object as a user's click reaches it: not through a service's callback, not while its own collider is
	// off (hidden), and not when an enabled box of the same screen covers it from in front (lower z).
	static GameObject Clickable(string name, string method)
	{
		GameObject go = Find(name);
		if (!go)
			return null;
		if (Array.IndexOf(serviceCallbacks, method) >= 0 || go.GetComponent(typeof(GameIAPShop_Callbacks)))
		{
			Console.WriteLine("no button sends " + method + " to " + name);
			return null;
		}
		Collider own = (Collider)go.GetComponent(typeof(Collider));
		if (own && !own.enabled)
		{
			Console.WriteLine("nothing to click at " + name);
			return null;
		}
		Vector3 position = go.transform.position;
		Transform screen = Root(go);
		foreach (GameObject other in Engine.AllGameObjects)
		{
			BoxCollider box = (BoxCollider)other.GetComponent(typeof(BoxCollider));
			if (!box || !box.enabled || !other.activeInHierarchy || Root(other) != screen)
				continue;
			Vector3 centre = other.transform.TransformPoint(box.center), half = Vector3.Scale(box.size, other.transform.lossyScale) * 0.5f;
			if (Mathf.Abs(position.x - centre.x) <= half.x && Mathf.Abs(position.y - centre.y) <= half.y && centre.z + half.z < position.z)
			{
				Console.WriteLine("the click lands on " + Path(other));
				return null;
			}
		}
		return go;
	}

	static Transform Root(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent)
			t = t.parent;
		return t;
	}

	static string Path(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t; t = t.parent)
			path = t.gameObject.name + "/" + path;
		return path;
	}

	static object Value(string s)
	{
		int i;
		float f;
		bool b;
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			return i;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			return f;
		if (bool.TryParse(s, out b))
			return b;
		return s;
	}
}
