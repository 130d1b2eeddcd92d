using UnityEngine;

[System.Serializable]
public enum eSpecial {
	repairKit,				// amount of RK
	premiumTowns,			// puzzle town upgrades ONLY for PREMIUM HOUSES without luck
	premiumHouses,			// puzzle odds and house choice with luck
	removedAds,				// remove ads
	gameRulesVersion,		// changung game rules determimany
	baseUnderSiege,
	treasureMap,
	flag,
	baseFort,				// fort on base
	premiumCustomization,	// allow to change anything (on ship, flags, rig, sails, hulls)
	num
}
