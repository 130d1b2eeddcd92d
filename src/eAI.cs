/*
 * Behaviour modes an AI-controlled ship can be given.
 */
using UnityEngine;

[System.Serializable]
public enum eAI {
	attack,
	escape,
	stay,
	cargo,
	sailAway,
	follow
}
