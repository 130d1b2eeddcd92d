using UnityEngine;

/// <summary>
/// A hit zone (collider) of a ship, placed below the Ship object. A sail zone takes every ball
/// as sail damage; the other zones take the ball's own kind, and a double hull only half of it.
/// </summary>
[System.Serializable]
public class Ship_Collision : MonoBehaviour
{
	public hpType type = hpType.hull;

	private Ship ship;

	public virtual Ship GetShip()
	{
		if (!ship)
			ship = (Ship)gameObject.GetComponentInParent(typeof(Ship));
		return ship;
	}

	public virtual void Hit(float damage, hpType t, eParty party)
	{
		Ship s = GetShip();
		if (!s)
			return;
		if (type == hpType.sail)
			s.Hit(damage, hpType.sail, party);
		else if (type == hpType.doubleHull)
			s.Hit(damage * 0.5f, t, party);
		else
			s.Hit(damage, t, party);
	}
}
