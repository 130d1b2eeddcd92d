using UnityEngine;

[System.Serializable]
public enum eCargo {
	ball,
	chainball,
	crewball,
	explball,
	cannon,
	wood,
	sailCloth,		// płótno żaglowe
	barrelTrap,
	oil,
	rum,
	cotton,
	sugar,
	spices,
	tobacco,		//WIC ONLY
    num
}
