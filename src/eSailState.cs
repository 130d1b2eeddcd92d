/*
 * Sail setting states: none, front, full and back.
 */
using UnityEngine;

[System.Serializable]
public enum eSailState {
	none,
	front,
	full,
	back
}
