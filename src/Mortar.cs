using UnityEngine;

/// <summary>
/// A ship's mortar, fitted with the ship's upgrade 24. It then registers with the ship above it,
/// which turns it (Ship.MoveMortar) and pays the explosive ball (Ship.FireMortar). A shell (prefab
/// "Ball_Mortar") leaves steeply along the mortar's heading and comes down about 170 ahead, where
/// ShipControl shows the mark.
/// </summary>
[System.Serializable]
public class Mortar : MonoBehaviour
{
	public float reloadTime = 8;

	[System.NonSerialized]
	static GameObject shellPrefab;

	private Ship ship;

	private float readyTime;

	public virtual void Start()
	{
		ship = (Ship)gameObject.GetComponentInParent(typeof(Ship));
		if (ship && ship.manifest != null && ship.manifest.upgrade.Has(24))
			ship.RegisterMortar(this);
	}

	/// <summary>False while reloading.</summary>
	public virtual bool Fire()
	{
		if (readyTime > Time.time)
			return false;
		Shoot();
		return true;
	}

	public virtual void NetFire()
	{
		Shoot();
	}

	private void Shoot()
	{
		readyTime = Time.time + reloadTime;
		if (!shellPrefab)
			shellPrefab = Resources.Load("Ball_Mortar") as GameObject;
		if (!shellPrefab)
			return;
		Vector3 h = transform.forward;
		h.y = 0;
		h = h.normalized;
		// CannonBall_Mortar starts 5 ahead at speed 45; at 63 degrees it lands about 165 further.
		CannonBall_Mortar.fireParty = ship ? ship.party : eParty.num;
		Object.Instantiate(shellPrefab, transform.position, Quaternion.LookRotation(h + Vector3.up * 2));
	}
}
