/*
 * Rope attachment points; num equals 5, the count of members before it.
 */
using UnityEngine;

[System.Serializable]
public enum RopeHook {
	center,
	top,
	bottom,
	right,
	left,
    num
}
