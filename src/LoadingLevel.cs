using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scene loading: the scene names and LoadLevel, which runs an optional callback once the new scene
/// has started.
/// </summary>
[Serializable]
public class LoadingLevel : MonoBehaviour
{
	public static string levelGame = "sea";
	public static string levelMainMenu = "mainmenu";
	public static string levelMultiplayer = "multiplayer";

	private Action callback;

	public static void LoadLevel(string level, bool async, Action callback = null, bool multiplayer = false)
	{
		if (callback != null)
		{
			GameObject go = new GameObject("LoadingLevel");
			DontDestroyOnLoad(go);
			((LoadingLevel)go.AddComponent(typeof(LoadingLevel))).callback = callback;
		}
		Application.LoadLevel(level);
	}

	/// <summary>
	/// One frame after this object started, the new scene's objects have had their Start.
	/// </summary>
	public virtual IEnumerator Start()
	{
		yield return null;
		Action c = callback;
		Destroy(gameObject);
		c();
	}
}
