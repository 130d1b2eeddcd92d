using UnityEngine;

[System.Serializable]
public enum eSkill {
	none,
	barrel1,		// M1	(poison barrel)
	barrel2,		// M2	(poison barrel)
	sailor1,		// M1	(blocks storm ; Speed/Turn)
	sailor2,		// M2   (blocks storm ; Speed/Turn)
	cannonier1,		// M1	(double aiming ; +1 grapeshot, +1 cannonball)
	cannonier2,		// M2   (double aiming ; +1 grapeshot, +1 cannonball)
	bombardier1,    // M1	(+1% chance of cannonball when miss)
	bombardier2,    // M2	(+1% chance of cannonball when miss)
	leader1,		// M1	(skill-capture 20-30-40)
	leader2,		// M2   (skill-capture 20-30-40)
	merchant1,		// M1	(skill-merchant 5%,10%,15%)
	merchant2,		// M2   (skill-merchant 5%,10%,15%)
	shipSeller,		//#fleet 1
	mayor,			//#fleet 2
	quickExp,
	boss,			// (# done - (manage ships = count x requirements in equipped cargo ships))
	ferryman,		// # no
	dicePoker,		// # no
	woodCraft,		// # no
	sailCraft,
	cannonCraft,
	upgrader,		// # 8
	governor,		// # 9
	hooks,
	burningOil,
	smuggler,		// # 10
	governor2,		// perk for fleet size 6 - also give woodsKeeper, sail ferryman, gun ferryman
	fleetSize3,
	fleetSize4,
    num
}
