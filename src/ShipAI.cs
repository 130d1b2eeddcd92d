using UnityEngine;

/// <summary>
/// Drives a ship that no one steers: the behaviour comes by SendMessage("SetBehaviour", eAI).
/// attack closes on the nearest enemy and then turns it abeam, firing each battery that is
/// ready with the enemy in range and in its arc; escape runs from the nearest enemy; sailAway
/// runs from the player's ship; follow keeps with the player's ship and fights enemies that come
/// near; cargo sails straight on in cargo mode; stay stops. Nothing is done for the ship the
/// player steers, for a struck or sunk ship, for a ship another peer drives, or during a
/// boarding fight (StartFight/EndFight); holdFire stops all AI fire.
/// </summary>
[System.Serializable]
public class ShipAI : MonoBehaviour
{
	[System.NonSerialized]
	public static bool holdFire;

	public eAI behaviour = eAI.stay;

	public float sightRange = 1500;

	public float followRange = 300;

	private Ship ship;

	private Ship target;

	private Vector3 heading;

	private float thinkTime;

	private bool fighting;

	public virtual void Awake()
	{
		ship = (Ship)GetComponent(typeof(Ship));
	}

	public virtual void SetBehaviour(eAI b)
	{
		behaviour = b;
		target = null;
		thinkTime = 0;
	}

	public virtual void StartFight()
	{
		fighting = true;
	}

	public virtual void EndFight()
	{
		fighting = false;
	}

	public virtual void Update()
	{
		if (fighting || !ship || ship.manifest == null || !ship.IsAlive() || ship.anchored || ship.party == eParty.whiteFlag)
			return;
		if (ShipControl.Instance() && ShipControl.GetShip() == ship)
			return;
		if (ship.IsMultiplayerClient())
			return;
		if (thinkTime <= Time.time)
		{
			thinkTime = Time.time + 1;
			Think();
		}
		if (ship.sailState != eSailState.none)
		{
			Vector3 h = heading;
			float a = Mathf.Atan2(Vector3.Dot(ship.transform.right, h), Vector3.Dot(ship.transform.forward, h)) * 180 / Mathf.PI;
			ship.SetStern(Mathf.Clamp(a, -38, 38));
		}
		if (!holdFire && target && (behaviour == eAI.attack || behaviour == eAI.follow))
			FireAt(target);
	}

	private void Think()
	{
		Vector3 pos = ship.transform.position;
		Ship leader = ShipControl.Instance() ? ShipControl.GetShip() : null;
		heading = ship.transform.forward;
		target = null;
		switch (behaviour)
		{
		case eAI.attack:
			target = ShipsManager.FindNearestEnemy(ship, sightRange);
			if (target)
				Engage(pos);
			else
				ship.Stop();
			break;
		case eAI.follow:
			target = ShipsManager.FindNearestEnemy(ship, followRange);
			if (target)
				Engage(pos);
			else if (!leader || leader == ship)
				ship.Stop();
			else if ((leader.transform.position - pos).magnitude > 80)
			{
				ship.mode = eShipMode.sail;
				ship.FullSail();
				heading = leader.transform.position - pos;
			}
			else
			{
				ship.SetSailState(leader.sailState);
				heading = leader.transform.forward;
			}
			break;
		case eAI.escape:
			Ship enemy = ShipsManager.FindNearestEnemy(ship, sightRange);
			ship.mode = eShipMode.sail;
			ship.FullSail();
			if (enemy)
				heading = pos - enemy.transform.position;
			break;
		case eAI.sailAway:
			ship.mode = eShipMode.sail;
			ship.FullSail();
			if (leader && leader != ship)
				heading = pos - leader.transform.position;
			break;
		case eAI.cargo:
			ship.mode = eShipMode.cargo;
			ship.FullSail();
			break;
		default:
			ship.Stop();
			break;
		}
		heading.y = 0;
	}

	/// <summary>Closes in until within half the broadside range, then keeps the target abeam.</summary>
	private void Engage(Vector3 pos)
	{
		ship.mode = eShipMode.guns;
		ship.FullSail();
		Vector3 to = target.transform.position - pos;
		to.y = 0;
		CannonBattery b = ship.GetBattery(batteryDirection.right);
		float range = b ? b.GetRange() : 100;
		if (to.magnitude > range * 0.5f)
			heading = to;
		else
		{
			Vector3 beam = Vector3.Cross(Vector3.up, to).normalized;
			heading = Vector3.Dot(beam, ship.transform.forward) >= 0 ? beam : -beam;
		}
	}

	private void FireAt(Ship t)
	{
		Vector3 to = t.transform.position - ship.transform.position;
		to.y = 0;
		Vector3 n = to.normalized;
		for (int i = 0; i < 4; i++)
		{
			CannonBattery b = ship.GetBattery((batteryDirection)i);
			if (!b || !b.Ready() || to.magnitude > b.GetRange())
				continue;
			Vector3 o = i == 0 ? ship.transform.right : i == 1 ? -ship.transform.right : i == 2 ? ship.transform.forward : -ship.transform.forward;
			// Only with the target inside the battery's fan, or every ball flies wide.
			if (Vector3.Dot(o, n) >= Mathf.Cos(b.GetAngleOffset() * Mathf.PI / 180))
				ship.FireAndChange((batteryDirection)i);
		}
	}
}
