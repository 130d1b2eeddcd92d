/*
 * Lengthwise rig sections, ordered from the bow through the masts to aft.
 */
using UnityEngine;

[System.Serializable]
public enum RigSegment {
	bow,
	fore_mast,
	grot_mast,
	bezan_mast,
	aft_mast
}
