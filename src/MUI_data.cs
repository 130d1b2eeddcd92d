using UnityEngine;

/// <summary>
/// UI settings: checkboxes (eCheck) and sliders (eSlider), kept in PlayerPrefs under "MUI_check_" or
/// "MUI_" and the setting's name; also the UI scale.
/// </summary>
public static class MUI_data
{
	// Scale of UI elements built at run time (1 = as designed).
	public static float scale = 1f;

	static float accelerometerSensitivity = 1f;

	// Values before the player changes a setting, indexed by eCheck / eSlider.
	static readonly bool[] checkDefaults = new bool[] {
		true,	// Music
		true,	// cannonSounds
		true,	// cRain
		true,	// interfaceSoundEffects
		true,	// enableTooltips
		false,	// steeringWheel
		false,	// sternControl
		false,	// useAccelerometer
		false,	// autofire
		false,	// comfortSailing
		false,	// randomPassTime
		false	// c_screenshot_button_in_base
	};
	static readonly float[] sliderDefaults = new float[] {
		0.3f,	// Music
		1f,		// volSound
		1f,		// cRain
		1f,		// interfaceSoundEffectsVolume
		1f,		// quality
		1f,		// slResolution
		0f,		// quantity
		0f,		// x1
		1f		// shipyardPriceMul
	};

	// eCheck and eSlider share names (Music, cRain), so a checkbox's key is marked apart.
	static string Key(eCheck c)
	{
		return "MUI_check_" + c;
	}

	static string Key(eSlider s)
	{
		return "MUI_" + s;
	}

	public static bool Get(eCheck c)
	{
		string key = Key(c);
		if (!PlayerPrefs.HasKey(key))
			return checkDefaults[(int)c];
		return PlayerPrefs.GetInt(key) != 0;
	}

	public static void Set(eCheck c, bool v)
	{
		PlayerPrefs.SetInt(Key(c), v ? 1 : 0);
	}

	public static float GetFloat(eSlider s)
	{
		string key = Key(s);
		if (!PlayerPrefs.HasKey(key))
			return sliderDefaults[(int)s];
		return PlayerPrefs.GetFloat(key);
	}

	public static void SetFloat(eSlider s, float v)
	{
		PlayerPrefs.SetFloat(Key(s), v);
	}

	public static float GetAccelerometerSensitivity()
	{
		return accelerometerSensitivity;
	}
}
