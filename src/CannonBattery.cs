using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One battery of a ship (right, left, front or back). Its guns are numbered slots; a slot is
/// intact or damaged. The battery reloads at the crew's loading speed (Ship.CrewLoadCannonSpeed)
/// and fires every intact gun it has ammo for, one ball per gun or two with a double load, taking
/// the balls from the ship's hold. Balls are the prefabs "Ball_ball", "Ball_chainball",
/// "Ball_crewball" and "Ball_explball", fired outward in a fan of +-angleOffset degrees.
/// </summary>
[System.Serializable]
public class CannonBattery : MonoBehaviour
{
	public batteryDirection dir = batteryDirection.right;

	/// <summary>Length of the row of guns (along the hull for side batteries).</summary>
	public float size = 10;

	/// <summary>Offset of the row's middle from the battery's own position along the hull.</summary>
	public float center;

	public int angleOffset = 10;

	/// <summary>Seconds for one load at a loading speed of 1; a double load takes half as long again.</summary>
	public float reloadTime = 10;

	public eCargo ammoType = eCargo.ball;

	[System.NonSerialized]
	static GameObject[] ammoPrefabs;

	[System.NonSerialized]
	static readonly float[] range = new float[] { 150, 110, 80, 120 };

	private Ship ship;

	private bool[] broken = new bool[0];

	private bool dbl;

	private float load;

	public static GameObject[] GetAmmoPrefabs()
	{
		// Loaded again once the engine has dropped its assets (a test's new start).
		if (ammoPrefabs == null || !ammoPrefabs[0])
		{
			ammoPrefabs = new GameObject[4];
			for (int i = 0; i < 4; i++)
				ammoPrefabs[i] = Resources.Load("Ball_" + (eCargo)i) as GameObject;
		}
		return ammoPrefabs;
	}

	public virtual void Init(Ship s, int guns)
	{
		ship = s;
		broken = new bool[Mathf.Max(Capacity(), guns)];
		for (int i = guns; i < broken.Length; i++)
			broken[i] = true;
		load = 0;
	}

	/// <summary>Gun slots of this battery for the ship's type; none for a front/back battery the ship lacks.</summary>
	private int Capacity()
	{
		if (!ship || ship.manifest == null || !ship.manifest.HasBattery(dir))
			return 0;
		ShipDataElement d = ShipData.Get(ship.manifest.typeID);
		return d ? d.GetGunsCount((int)dir) : 0;
	}

	public virtual void Update()
	{
		if (!ship || load >= 1 || GetExistingCannons() < 1)
			return;
		float speed = Mathf.Max(0.05f, ship.CrewLoadCannonSpeed());
		load = Mathf.Min(1, load + Time.deltaTime * speed / (reloadTime * (dbl ? 1.5f : 1)));
	}

	/// <summary>The left battery is a copy of the right one, mirrored.</summary>
	public virtual void FlipX()
	{
		dir = batteryDirection.left;
		Vector3 p = transform.localPosition;
		p.x = -p.x;
		transform.localPosition = p;
		Vector3 s = transform.localScale;
		s.x = -s.x;
		transform.localScale = s;
	}

	private int PerGun()
	{
		return dbl ? 2 : 1;
	}

	public virtual int GetExistingCannons()
	{
		int n = 0;
		for (int i = 0; i < broken.Length; i++)
			if (!broken[i])
				n++;
		return n;
	}

	/// <summary>Guns that would fire now: intact guns the hold has balls for.</summary>
	public virtual int GetCannonsCount()
	{
		if (!ship)
			return 0;
		return Mathf.Min(GetExistingCannons(), ship.manifest.hold.GetCount(ammoType) / PerGun());
	}

	public virtual bool NoAmmo()
	{
		return !ship || ship.manifest.hold.GetCount(ammoType) < PerGun();
	}

	public virtual bool Ready()
	{
		return load >= 1 && GetExistingCannons() > 0 && !NoAmmo();
	}

	public virtual float LoadPercent()
	{
		return load;
	}

	public virtual float GetRange()
	{
		return range[Mathf.Clamp((int)ammoType, 0, 3)] * (dbl ? 0.6f : 1);
	}

	public virtual int GetAngleOffset()
	{
		return angleOffset;
	}

	public virtual bool IsDouble()
	{
		return dbl;
	}

	public virtual eCargo GetAmmo()
	{
		return ammoType;
	}

	/// <summary>A change of ammo empties the guns, so they load again.</summary>
	public virtual void SetAmmo(eCargo ammo)
	{
		if (ammo == ammoType && !dbl)
			return;
		ammoType = ammo;
		dbl = false;
		load = 0;
	}

	public virtual void SetDouble(bool d)
	{
		if (d == dbl)
			return;
		dbl = d;
		load = 0;
	}

	/// <summary>Switches to the next cannon ammo (ball, chain, grape, bomb) the hold has.</summary>
	public virtual void NextAmmo()
	{
		for (int k = 1; k < 4; k++)
		{
			eCargo a = (eCargo)(((int)ammoType + k) % 4);
			if (ship && ship.manifest.hold.GetCount(a) > 0)
			{
				SetAmmo(a);
				return;
			}
		}
	}

	public virtual void Unload()
	{
		load = 0;
	}

	/// <summary>Fires the loaded guns and returns their slot numbers in rising order.</summary>
	public virtual List<int> Fire()
	{
		List<int> fired = new List<int>();
		if (!Ready())
			return fired;
		int n = GetCannonsCount();
		for (int i = 0; i < broken.Length && fired.Count < n; i++)
			if (!broken[i])
				fired.Add(i);
		ship.manifest.hold.Add(ammoType, -fired.Count * PerGun());
		Shoot(fired, ammoType, dbl);
		load = 0;
		return fired;
	}

	/// <summary>Replays a shot of a remote ship: the given guns fire the given ammo.</summary>
	public virtual void NetFire(List<int> cannons, int ammo, bool d)
	{
		if (!ship || cannons == null)
			return;
		if (ammo < 0 || ammo > 3)
			ammo = (int)ammoType;
		int have = ship.manifest.hold.GetCount((eCargo)ammo);
		ship.manifest.hold.Add((eCargo)ammo, -Mathf.Min(have, cannons.Count * (d ? 2 : 1)));
		Shoot(cannons, (eCargo)ammo, d);
		load = 0;
	}

	private void Shoot(List<int> cannons, eCargo ammo, bool d)
	{
		GameObject prefab = GetAmmoPrefabs()[Mathf.Clamp((int)ammo, 0, 3)];
		if (!prefab || cannons.Count == 0)
			return;
		Transform st = ship.transform;
		bool side = dir == batteryDirection.right || dir == batteryDirection.left;
		Vector3 outward = dir == batteryDirection.right ? st.right : dir == batteryDirection.left ? -st.right : dir == batteryDirection.front ? st.forward : -st.forward;
		Vector3 along = side ? st.forward : st.right;
		// Balls start just outside the hull, as ShipControl.CastFire measures it.
		Vector3 basePos = st.position + outward * ((side ? ship.sizeV.x : ship.sizeV.z) * 0.6f + 2) + Vector3.up * 2;
		float mid = side ? (dir == batteryDirection.right ? -center : center) + transform.localPosition.z : 0;
		// CannonBall flies at 100 (round shot) or 80; the barrel is raised so the ball comes down
		// at the battery's range.
		float v = ammo == eCargo.ball ? 100 : 80;
		float lift = range[Mathf.Clamp((int)ammo, 0, 3)] * (d ? 0.6f : 1) * 9.81f / (2 * v * v);

		CannonBall.fireParty = ship.party;
		CannonBall.damageMul = (ship.party != eParty.player && !MultiplayerGame.instance) ? 1 + 0.12f * ship.rank : 1;

		foreach (int idx in cannons)
		{
			float t = broken.Length > 1 ? (float)idx / (broken.Length - 1) - 0.5f : 0;
			Vector3 pos = basePos + along * (mid + t * size);
			for (int shot = 0; shot < (d ? 2 : 1); shot++)
			{
				float a = Random.Range(-(float)angleOffset, (float)angleOffset) * Mathf.PI / 180;
				Vector3 h = outward * Mathf.Cos(a) + along * Mathf.Sin(a);
				Object.Instantiate(prefab, pos + Vector3.up * (shot * 0.5f), Quaternion.LookRotation(h + Vector3.up * lift));
			}
		}
	}

	public virtual void Hit()
	{
		int n = GetExistingCannons();
		if (n < 1)
			return;
		int k = Random.Range(0, n);
		for (int i = 0; i < broken.Length; i++)
			if (!broken[i] && k-- == 0)
			{
				broken[i] = true;
				return;
			}
	}

	public virtual void RemoveOneCannon()
	{
		for (int i = broken.Length - 1; i >= 0; i--)
			if (!broken[i])
			{
				broken[i] = true;
				return;
			}
	}

	public virtual bool HasDamagedCannons()
	{
		for (int i = 0; i < broken.Length; i++)
			if (broken[i])
				return true;
		return false;
	}

	public virtual bool HealCannon()
	{
		for (int i = 0; i < broken.Length; i++)
			if (broken[i])
			{
				broken[i] = false;
				return true;
			}
		return false;
	}

	/// <summary>Every slot the ship's type allows gets an intact gun (also a newly fitted front/back battery).</summary>
	public virtual void HealAllCannons()
	{
		broken = new bool[Mathf.Max(Capacity(), broken.Length)];
	}
}
