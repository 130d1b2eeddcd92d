using UnityEngine;

/// <summary>
/// One sail of a ship. A sail ahead of the ship's centre belongs to the front sails, one behind
/// it to the back sails, the same split Ship.HitSail uses. It registers with its ship, takes its
/// share of the ship's pending sail damage (Ship.sailDamage, in whole-sail units) and gives it
/// back on repair.
/// </summary>
[System.Serializable]
public class Sail : MonoBehaviour
{
	public Material materialNormal;

	private Ship ship;

	private bool back;

	private float damage;

	public virtual void Start()
	{
		ship = (Ship)gameObject.GetComponentInParent(typeof(Ship));
		if (!ship)
			return;
		back = Vector3.Dot(ship.transform.forward, transform.position - ship.transform.position) < 0;
		ship.AddSail(back ? 1 : 0);
	}

	public virtual void Update()
	{
		if (!ship)
			return;
		int i = back ? 1 : 0;
		if (ship.sailDamage[i] > 0 && damage < 1)
		{
			float d = Mathf.Min(ship.sailDamage[i], 1 - damage);
			damage += d;
			ship.sailDamage[i] -= d;
		}
	}

	public virtual bool IsBack()
	{
		return back;
	}

	/// <summary>
	/// Repairs up to val of this sail's damage and returns what is left for the next sail.
	/// </summary>
	public virtual float RepairSail(float val)
	{
		float r = Mathf.Min(val, damage);
		damage -= r;
		return val - r;
	}
}
