using UnityEngine;

/// <summary>
/// The on-screen message line and the spyglass overlay. Show(text) keeps the line until Hide or the
/// next message; Show(text, time) hides it after time seconds of game time.
/// </summary>
[System.Serializable]
public class Message : MonoBehaviour
{
	public TextMesh text;
	public GameObject scope;

	static string shownText = string.Empty;
	// Game time when the line goes away; 0 = until hidden.
	static float hideTime;
	static bool scopeOn;
	static Message instance;

	public virtual void Awake()
	{
		instance = this;
		Apply();
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public virtual void Update()
	{
		if (hideTime > 0 && Time.time >= hideTime)
			Hide();
	}

	public static void Show(string t)
	{
		Show(t, 0);
	}

	public static void Show(string t, float time)
	{
		shownText = t ?? string.Empty;
		hideTime = time > 0 ? Time.time + time : 0;
		Apply();
	}

	public static void Hide()
	{
		shownText = string.Empty;
		hideTime = 0;
		Apply();
	}

	public static void ScopeOn()
	{
		scopeOn = true;
		Apply();
	}

	public static void ScopeOff()
	{
		scopeOn = false;
		Apply();
	}

	static void Apply()
	{
		if (!instance)
			return;
		if (instance.text)
			instance.text.text = shownText;
		if (instance.scope)
			instance.scope.SetActive(scopeOn);
	}
}
