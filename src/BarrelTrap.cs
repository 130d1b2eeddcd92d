using UnityEngine;

/// <summary>
/// A barrel thrown from a ship's stern: a mine ("BarrelTrap", the stronger "BarrelTrapExtra")
/// or an oil barrel ("BarrelOil", oil = true) that sets the water on fire. It arms after a few
/// seconds and goes off when a ship comes within radius, or when a shell hits it (then in the
/// water). In a match only the thrower's copy watches for ships; the others wait for
/// OnRemoteExploded.
/// </summary>
[System.Serializable]
public class BarrelTrap : MonoBehaviour
{
	[System.NonSerialized]
	public static eParty fireParty = eParty.num;

	public float damage = 40;

	public float radius = 12;

	public bool oil;

	public float armDelay = 3;

	private eParty party;

	private float time;

	private bool remote;

	private int multiplayerID = -1;

	private bool exploded;

	[System.NonSerialized]
	static GameObject fireOnWater;

	public static GameObject Prefab()
	{
		return Resources.Load("BarrelTrap") as GameObject;
	}

	public static GameObject PrefabExtra()
	{
		return Resources.Load("BarrelTrapExtra") as GameObject;
	}

	public static GameObject PrefabOil()
	{
		return Resources.Load("BarrelOil") as GameObject;
	}

	public virtual void Awake()
	{
		party = fireParty;
		time = Time.time + armDelay;
		ShipsManager.AddBarrel(this);
	}

	public virtual void OnDestroy()
	{
		ShipsManager.RemoveBarrel(this);
	}

	public virtual void InitMultiplayer(bool isRemote, int id)
	{
		remote = isRemote;
		multiplayerID = id;
	}

	public virtual int GetMultiplayerID()
	{
		return multiplayerID;
	}

	public virtual void Update()
	{
		if (exploded || remote || time > Time.time)
			return;
		time = Time.time + 0.25f;
		Ship s = ShipsManager.FindNearestShip(transform.position, radius);
		if (s)
			Explode(s, false);
	}

	/// <summary>A shell (CannonBall_Mortar sends "Hit") sets the barrel off in the water.</summary>
	public virtual void Hit(float dmg)
	{
		if (!remote)
			Explode(null, true);
	}

	public virtual void OnRemoteExploded(bool bumWater)
	{
		Explode(bumWater ? null : ShipsManager.FindNearestShip(transform.position, radius), bumWater);
	}

	private void Explode(Ship s, bool bumWater)
	{
		if (exploded)
			return;
		exploded = true;
		if (!remote && MultiplayerGame.instance)
			MultiplayerGame.instance.OnExplodedBarrelTrap(this, bumWater);
		if (oil)
		{
			if (!fireOnWater)
				fireOnWater = Resources.Load("FireOnWater") as GameObject;
			if (fireOnWater)
			{
				GameObject f = (GameObject)Object.Instantiate(fireOnWater, transform.position, Quaternion.identity);
				f.SetActive(true);
				FireOnWater fw = (FireOnWater)f.GetComponent(typeof(FireOnWater));
				if (fw)
					fw.InitParty(party);
				Object.Destroy(f, 60);
			}
		}
		else if (s)
		{
			CannonBall.hitPos = transform.position;
			s.Hit(damage, hpType.expl, party);
		}
		Object.Destroy(gameObject);
	}
}
