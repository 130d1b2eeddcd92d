/*
 * Icon kinds for map locations; @base escapes the C# keyword.
 */
using UnityEngine;

[System.Serializable]
public enum eLocIcon {
	cargo,
	intercept,
	fight,
	convoy,
	smuggler,
	helpMerchant,
	killPirates,
	taxShip,
	@base,
	wic,
	baseFight,
	town
}
