using UnityEngine;

[System.Serializable]
public enum eUpgrade { 
	none,
	hp1,			// hull +25%
	hp2,			// hull +50%
	cargo1,			// cargo +20%
	cargo2,			// cargo +50%
	crew1,			// add 10% crew (+10% boarding, +15% damage)
	crew2,			// add 25% crew more(+25% boarding, +10% damage)
	sail1,			// added speed 10%
	sail2,			// added speed 20%
	fold,			// fold sail (better stability)
	yard_Sail,		// make sail on standard yard (worse turning on wind, better turning on wind)
	stay_Sail,		// setting additional fock sails
	speed,
	steer,
	stop,
	dam1,			// physics stability
	dam2,			// physics stability
	reload,			// reloading speed +10%
	ram,			// added ram bow 
	unused,
	weapon1,		// added 4 standard cannon (2mid_1_2)
	weapon2,		// added 2+ middle caliber (1mid_0_2)
	falconet1,		// added 8 standard falconet (4sml)
	falconet2,		// added 12 small falconet (6sml)
	mortar1,		// added 1 mortar (1mor)
	mortar2,		// added 2 mortar (2mor)
	cannonFront,	// added 2 heavy long (0long_2_0)
	cannonBack,		// added 2 heavy middle (0mid_2_0)
	deadAngle1,		// cannon wards optimized to use dead angle
	deadAngle2,		// others cannon wards optimized to use dead angle
    num
}
