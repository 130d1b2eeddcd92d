/*
 * Kinds of rig element, with other as the catch-all last member.
 */
using UnityEngine;

[System.Serializable]
public enum RigType
{
	mast,
	yard,
	sail,
	backyard,
	frontsail,
	shrouds,
	flag,
	other
}
