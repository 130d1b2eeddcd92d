using UnityEngine;

/// <summary>
/// Mission kinds. 0-7 are the sea missions in the order of the tavern rumours and the map icons
/// (fight has the fight icon); the rest are made on the spot for ports, bases, trips and matches.
/// </summary>
[System.Serializable]
public enum eMission {
	cargo,
	intercept,
	fight,
	convoy,
	smuggler,
	helpMerchant,
	killPirates,
	taxShip,
	town,
	@base,
	fightForBase,
	siege,
	attackTown,
	meetPirates,
	meetPatrol,
	multiplayer
}
