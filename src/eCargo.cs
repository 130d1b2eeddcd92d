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
	gunpowder,
	barrelRum,		// barrelRum..jewelry: the civil goods GetRandomCivilCargo picks uniformly
	cloth,
	tea,
	chocolate,
	tools,
	jewelry,
    num
}
