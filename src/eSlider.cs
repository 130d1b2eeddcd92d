using UnityEngine;

/// <summary>
/// Slider settings kept by MUI_data, each a value from 0 to 1 (shipyardPriceMul is a price
/// multiplier).
/// </summary>
[System.Serializable]
public enum eSlider
{
	Music,
	volSound,
	cRain,
	interfaceSoundEffectsVolume,
	quality,
	slResolution,
	quantity,
	x1,
	shipyardPriceMul
}
