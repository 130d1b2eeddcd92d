/*
 * Combination ranks ordered from five down to a single pair.
 */
using UnityEngine;

[System.Serializable]
public enum eComb {
	five,
	four,
	full,
	strife,
	pairs,
	pair,
}
