/*
 * Flag kinds: regular, damaged, triangle and double triangle.
 */
using UnityEngine;

[System.Serializable]
public enum eFlagType {
	regular,
	damaged,
	triangle,
	doubleTriangle
}
