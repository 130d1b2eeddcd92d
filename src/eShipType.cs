using UnityEngine;

[System.Serializable]
public enum eShipType { 
	cargo,			//   55 damage
	sloop,			//  190; BRIT,FRE,SPA,ENG,POR,NL,WHITE
	cutter,			//  240; DEN,                 NL,WHITE
	ketch,			//  310; DEN,         POR,HOL,WHITE
	schooner,		//  320;
	brigantine,		//  530; ,ENG,FRE,SPA,
	brig,			//  560; DEN,            POR,HOL
	snow,			//  690;
	galeon,			//  780;
	frigate,		//  900;
	manowar,		// 1280;             FRE,SPA
	@double,		// 1820;
	triple,			// 4100;
	barque,			// no thing
	barquentine,	// no thing
	caravel,		// no thing
	xebec,			// no thing
	flute,			// no thing
	carrack,		// no thing
	wargalleon,		// no thing
	corvette,		// USA(11-25lvl)       PIR
	steamCorvette,  // USA(25lvl)
	num
}
