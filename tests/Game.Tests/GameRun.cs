using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, on a PlayerPrefs file of its own, and types the user's lines.
public static class GameRun
{
	public static void NewUser()
	{
		string file = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N") + ".txt");
		Restart(file);
	}

	// A new start of the program on the same saved data. The dropped program's network peers are gone with it:
	// the new one meets the others at a HomeNet hub of its own.
	public static void Restart(string prefsFile = null)
	{
		Engine.Reset();
		HomeNet.NetConfig.hubAddress = "127.0.0.1:" + FreePort();
		Player.ClearAllMembers();
		Player.initialized = false;
		InputLocks.Clear();
		PlayerPrefs.FilePath = prefsFile ?? PlayerPrefs.FilePath;
		Debug.errors.Clear();
		Program.Boot();
	}

	// A new user's game, sailed from the first mission to the port of 101 by the map.
	public static void NewGameInPort()
	{
		NewUser();
		Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
	}

	// A fight mission against that many ships at 260 (as a bought rumour would add it), sailed to by the map.
	public static void SailToFight(int ships)
	{
		Mission m = new Mission();
		m.Generate(260, eMission.fight);
		m.ships = ships;
		Player.AddMission(m);
		Do("click Button_Map", "click Location_260", "click Button_SetSailPivot", "wait 90");
	}

	// A web server of the test's own: CloudSave_Config.URLtoServer on a free port starts one there.
	public static void NewServer()
	{
		CloudSave_Config.URLtoServer = "http://127.0.0.1:" + FreePort() + "/";
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// The text of an active object, found as the host finds it.
	public static string Text(string path)
	{
		return ((TextMesh)Program.Find(path).GetComponent(typeof(TextMesh))).text;
	}

	public static void Do(params string[] lines)
	{
		foreach (string line in lines)
			Program.Do(line);
	}

	// Degrees from the ship's bow to pos, positive to starboard.
	public static float Bearing(Ship me, Vector3 pos)
	{
		Vector3 to = pos - me.transform.position;
		return Mathf.Atan2(Vector3.Dot(me.transform.right, to), Vector3.Dot(me.transform.forward, to)) * 180 / Mathf.PI;
	}

	// The wheel as a user turns it: held right while the ship should turn right by more than 8 degrees,
	// left while it should turn left, else let go. Returns the side now held.
	public static int Wheel(float turn, int held)
	{
		int want = turn > 8 ? 1 : turn < -8 ? -1 : 0;
		if (want != held)
		{
			if (held != 0)
				GameRun.Do("click koloSterowe KeepLeft");
			if (want != 0)
				GameRun.Do(want > 0 ? "click koloSterowe KeepRight" : "click koloSterowe KeepLeft");
		}
		return want;
	}

	public static void NoErrors()
	{
		Assert.Empty(Debug.errors);
	}
}

// A new process starts with no overlay locking the input; the dropped scene never ran its OnDisable.
class InputLocks : LockGameInput
{
	public static void Clear()
	{
		lockedInputKeysCounter = 0;
		lockedCameraCounter = 0;
	}
}
