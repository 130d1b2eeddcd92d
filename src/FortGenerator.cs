using UnityEngine;

/// <summary>
/// Sets up the town fort of a town island. The fort's guns are the CannonFort objects placed
/// under this object; Init makes it the "Fort" that Mission_AttackTown and Radar_on_sea look up.
/// </summary>
[System.Serializable]
public class FortGenerator : MonoBehaviour
{
	public virtual void Init()
	{
		gameObject.name = "Fort";
		if (!GetComponent(typeof(Fort)))
			gameObject.AddComponent(typeof(Fort));
	}
}
