using UnityEngine;

[System.Serializable]
public enum eLocSize
{
	random,
	small,		// 4 beacons: 90%
	med,		// 6 beacons: 50% + 90% from small town
	big,		// 8 beacons: 10% + 50% from med + 90% from small town
	capital		// 10 beacons: 10% + 50% from med + 90% from small town
}
