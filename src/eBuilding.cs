/*
 * Building kinds; num equals 13, the count of real buildings.
 */
using UnityEngine;

[System.Serializable]
public enum eBuilding {
	Warehouse,
	Shipyard,
	Lumbermill,
	Farm,
	Sailmaker,
	Rummaker,
	Tavern,
	Shop,
	Church,
	Brothel,
	Casino,
	Forge,
	Fort,
	num,
}
