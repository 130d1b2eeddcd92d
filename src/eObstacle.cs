/*
 * Obstacle kinds; num equals 11, counting stones through palmC. The markers after num fall outside
 * that range.
 */
using UnityEngine;

[System.Serializable]
public enum eObstacle
{
	stones, palm, palms2, rock, palms3,
	palmA, palmB, barrel, crate, mast, palmC,
	num, start, end, blocked, none
}
