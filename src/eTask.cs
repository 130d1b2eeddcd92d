using UnityEngine;

/// <summary>
/// Tutorial tasks.
/// </summary>
[System.Serializable]
public enum eTask {
	welcome,
	unused,
	sailBackToMaracaibo,	// go back to Maracaibo
	sellAllCargo,			// set master cargo and sell it all
	repairYourShip,			// repair yours ship
	sailToCargo2,			// sail to Indian
	recoverCargo2,			// recover
	sailToTown2,			// go back to Maracaibo
	equipYourShip,			// equip vessel
	sailToPirateBase,		// go from Maracaibo to pirate base in Caledonia
	destroyPirateShip,		// destroy pirate
	sailToYourBase,			// come back to your base
	unused_activateFirstSkill,
	unused_smugglers,
	moveFromWarehouse,		// using hub
	unused_newShip,
	towns,					// catch the wind
	gold300,				// have at least 300 gold coins
	nextMap,					// find two more parts to the chest treasure map at bottom right corner
	level2,					// reach level 2
	skill,					// earn first skill level
	abordage,				// capture first ship
	unused_ferryman,
	unused_abordageFight,
	base1,					// Have your own base (montecristi)
	base2,					// Defend your base (montecristi)
	map2,					// Find two more parts to the chest treasure map at top middle
	attackTown,				// Attack town (Santiago, Cuba)
	base3,					// Build first building (santiago cuba)
	map3,					// Find two more parts to the chest treasure map at bottom left corner
	base4,					// Build the second building (willemstad)
	map4,					// Find two more parts to the chest treasure map at bottom right corner
	base5,					// Upgrade a building (willemstad)
	base6,					// Defend your base (willemstad)
	map5,					// Find two more parts to the chest treasure map at upper right corner
	base7,					// Build a special building (caledonia)
	map6,					// Find two more parts to the chest treasure map at top middle corner
	base8,					// Build 2 buildings AND special building (st croix)
	base9,					// Defend your base (st croix)
	map7,					// Find two more parts to the chest treasure map at middle space
	base10,					// Build three buildings AND special building (jamaica)
	base11,					// Defend your base (jamaica)
	endTutorial,			// Finish tutorial
	attackRandomTown,		// Attack one town (nimbrillas)
	map8,					// Find two more parts to the chest treasure map right top corner
	base12,					// Claim sea fort on base (willemstad)
	map9,					// Find two more parts to the chest treasure map left bottom corner
	base13,					// Siege from Netherland (willemstad)
	map10,					// Find two more parts to the chest treasure map middle corner
	base14,					// Siege from Pirates (pearl key)
	endWIC,					// End of story
}
