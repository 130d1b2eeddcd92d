using System.IO;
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

	// A new start of the program on the same saved data.
	public static void Restart(string prefsFile = null)
	{
		Engine.Reset();
		Player.ClearAllMembers();
		Player.initialized = false;
		InputLocks.Clear();
		PlayerPrefs.FilePath = prefsFile ?? PlayerPrefs.FilePath;
		Debug.errors.Clear();
		Program.Boot();
	}

	public static void Do(params string[] lines)
	{
		foreach (string line in lines)
			Program.Do(line);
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
