/*
 * Radar marker colours, with a separate entry for forts.
 */
using UnityEngine;

[System.Serializable]
public enum eRadarColor {
	white,
	green,
	red,
	blue,
	fort,
	yellow,
}
