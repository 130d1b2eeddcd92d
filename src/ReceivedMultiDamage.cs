using UnityEngine;

/// <summary>
/// Damage taken from one attacking party in a match, summed until it is sent to the others.
/// </summary>
[System.Serializable]
public class ReceivedMultiDamage
{
	public eParty byParty;
	public float hull;
	public float sail;
	public float crew;
}
