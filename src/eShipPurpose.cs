/*
 * Ship roles: cargo, civil, military and premium.
 */
using UnityEngine;

[System.Serializable]
public enum eShipPurpose {
	cargo,
	civil,
	military,
	premium
}
