using UnityEngine;

/// <summary>
/// Checkbox settings kept by MUI_data. autofire is 8: the attack tutorial turns setting 8 off
/// before it asks the player to fire.
/// </summary>
[System.Serializable]
public enum eCheck
{
	Music,
	cannonSounds,
	cRain,
	interfaceSoundEffects,
	enableTooltips,
	steeringWheel,
	sternControl,
	useAccelerometer,
	autofire,
	comfortSailing,
	randomPassTime,
	c_screenshot_button_in_base
}
