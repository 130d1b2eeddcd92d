using UnityEngine;

/// <summary>
/// Screen fader. Out(time) darkens the screen over time seconds and picks the next loading hint
/// ("tHint" + hint); SetText shows a line over the dark screen. The fade level survives a scene load,
/// and the fader of the new scene brightens the screen again.
/// </summary>
[System.Serializable]
public class MUI_Fade : MonoBehaviour
{
	public static int hint;

	// The full-screen cover, shown while the screen is not clear.
	public Renderer cover;
	public TextMesh text;
	public float fadeInTime = 1f;

	const int hintsCount = 10;

	// 0 = clear, 1 = dark.
	static float level;
	// Change of level per second: above 0 darkens, below 0 brightens.
	static float speed;
	static string shownText = string.Empty;
	static MUI_Fade instance;

	public virtual void Awake()
	{
		instance = this;
		if (level > 0)
		{
			speed = fadeInTime > 0 ? -1f / fadeInTime : 0;
			if (fadeInTime <= 0)
				level = 0;
			shownText = string.Empty;
		}
		Apply();
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public virtual void Update()
	{
		if (speed == 0)
			return;
		level = Mathf.Clamp01(level + speed * Time.deltaTime);
		if (level == 0 || level == 1)
			speed = 0;
		Apply();
	}

	public static void Out(float time)
	{
		if (time > 0)
			speed = 1f / time;
		else
		{
			speed = 0;
			level = 1;
		}
		hint = (hint + 1) % hintsCount;
		shownText = string.Empty;
		Apply();
	}

	public static void SetText(string t)
	{
		shownText = t ?? string.Empty;
		Apply();
	}

	static void Apply()
	{
		if (!instance)
			return;
		bool visible = level > 0 || speed > 0;
		if (instance.cover)
			instance.cover.enabled = visible;
		if (instance.text)
			instance.text.text = visible ? shownText : string.Empty;
	}
}
