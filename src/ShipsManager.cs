using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of the live ships of the scene (Ship.Start adds, sinking and destruction remove) and
/// of the thrown barrels, with the searches the game makes over them. Two parties are enemies
/// when neither flies the white flag, they differ and they are not friends (Party.GetFriend);
/// in a match MultiplayerGame decides.
/// </summary>
public static class ShipsManager
{
	private static List<Ship> ships = new List<Ship>();

	private static List<BarrelTrap> barrels = new List<BarrelTrap>();

	public static void Add(Ship s)
	{
		if (s && !ships.Contains(s))
			ships.Add(s);
	}

	/// <summary>Drops s from the registry and from the player's ship control.</summary>
	public static void Remove(Ship s)
	{
		ships.Remove(s);
		ShipControl.RemoveShip(s);
	}

	public static void AddBarrel(BarrelTrap b)
	{
		barrels.Add(b);
	}

	public static void RemoveBarrel(BarrelTrap b)
	{
		barrels.Remove(b);
	}

	/// <summary>Live ships; entries destroyed without Remove are dropped.</summary>
	private static List<Ship> Live()
	{
		ships.RemoveAll(s => !s);
		return ships;
	}

	public static Ship[] GetShips()
	{
		return Live().ToArray();
	}

	public static Ship[] GetAllShips()
	{
		return Live().ToArray();
	}

	public static Ship[] GetAllShipsOfParty(eParty p)
	{
		return Live().FindAll(s => s.party == p).ToArray();
	}

	public static Ship[] GetAllNonNetPlayerShips()
	{
		return Live().FindAll(s => !Party.IsNetPlayer(s.party)).ToArray();
	}

	public static void RemovePartyShips(eParty p)
	{
		foreach (Ship s in GetAllShipsOfParty(p))
		{
			Remove(s);
			Object.Destroy(s.gameObject);
		}
	}

	public static Ship FindMultiplayerShip(eParty party, int multiplayerID)
	{
		return Live().Find(s => s.party == party && s.multiplayerID == multiplayerID);
	}

	public static BarrelTrap FindMultiplayerBarrel(int multiplayerID)
	{
		barrels.RemoveAll(b => !b);
		return barrels.Find(b => b.GetMultiplayerID() == multiplayerID);
	}

	public static bool AreEnemies(eParty a, eParty b)
	{
		if (a == eParty.whiteFlag || b == eParty.whiteFlag || a == b)
			return false;
		if (MultiplayerGame.instance)
			return MultiplayerGame.instance.ArePartiesEnemies(a, b);
		return Party.GetFriend(a) != b && Party.GetFriend(b) != a;
	}

	/// <summary>True while a live ship is an enemy of p.</summary>
	public static bool IsEnemyShip(eParty p)
	{
		foreach (Ship s in Live())
			if (s.IsAlive() && AreEnemies(s.party, p))
				return true;
		return false;
	}

	public static bool IsEnemyShipInArea()
	{
		return IsEnemyShip(eParty.player);
	}

	/// <summary>Nearest live ship within range of pos, of any party.</summary>
	public static Ship FindNearestShip(Vector3 pos, float range)
	{
		Ship best = null;
		float bestD = range;
		foreach (Ship s in Live())
		{
			if (!s.IsAlive())
				continue;
			float d = Vector3.Distance(s.transform.position, pos);
			if (d <= bestD)
			{
				bestD = d;
				best = s;
			}
		}
		return best;
	}

	/// <summary>Nearest live enemy of s within range.</summary>
	public static Ship FindNearestEnemy(Ship s, float range)
	{
		Ship best = null;
		float bestD = range;
		foreach (Ship o in Live())
		{
			if (o == s || !o.IsAlive() || !AreEnemies(o.party, s.party))
				continue;
			float d = Vector3.Distance(o.transform.position, s.transform.position);
			if (d <= bestD)
			{
				bestD = d;
				best = o;
			}
		}
		return best;
	}

	/// <summary>The live ship best lined up with dir from pos (within about 25 degrees), other than from.</summary>
	public static Ship FindNearestShipInDirection(Ship from, Vector3 pos, Vector3 dir)
	{
		Ship best = null;
		float bestDot = 0.9f;
		dir.y = 0;
		dir = dir.normalized;
		foreach (Ship s in Live())
		{
			if (s == from || !s.IsAlive())
				continue;
			Vector3 to = s.transform.position - pos;
			to.y = 0;
			float dot = Vector3.Dot(to.normalized, dir);
			if (dot > bestDot)
			{
				bestDot = dot;
				best = s;
			}
		}
		return best;
	}

	/// <summary>Nearest live ship within range inside a 26-degree cone (cos 0.9) round forward that target accepts.</summary>
	private static Ship FindInCone(Vector3 pos, Vector3 forward, float range, System.Predicate<Ship> target)
	{
		Ship best = null;
		float bestD = range;
		foreach (Ship s in Live())
		{
			Vector3 to = s.transform.position - pos;
			if (!s.IsAlive() || !target(s) || Vector3.Dot(to.normalized, forward) < 0.9f || to.magnitude > bestD)
				continue;
			bestD = to.magnitude;
			best = s;
		}
		return best;
	}

	/// <summary>A fort of the player's base shoots at the player's enemies.</summary>
	public static Ship FindBaseFortTarget(Vector3 pos, Vector3 forward)
	{
		return FindInCone(pos, forward, 600, s => AreEnemies(s.party, eParty.player));
	}

	/// <summary>A town fort shoots at the player's ships and their allies.</summary>
	public static Ship FindFortTarget(Vector3 pos, Vector3 forward)
	{
		return FindInCone(pos, forward, 400, s => s.party == eParty.player || s.party == Party.GetFriend(eParty.player));
	}

	/// <summary>Boarding reach: within 1.2 hull lengths of the longer ship.</summary>
	private static bool InReach(Ship a, Ship b)
	{
		return Vector3.Distance(a.transform.position, b.transform.position) < Mathf.Max(a.sizeV.z, b.sizeV.z) * 1.2f;
	}

	/// <summary>
	/// Nearest ship within 300 that s may board (own party, white flag or floating cargo) and that
	/// lies within angle degrees of s's beam.
	/// </summary>
	public static Ship FindShipToBoard(Ship s, float angle)
	{
		Ship best = null;
		float bestD = 300;
		float side = Mathf.Cos(angle * Mathf.PI / 180);
		foreach (Ship o in Live())
		{
			if (o == s || !o.IsAlive() || (o.party != s.party && o.party != eParty.whiteFlag))
				continue;
			Vector3 to = o.transform.position - s.transform.position;
			if (Mathf.Abs(Vector3.Dot(to.normalized, s.transform.right)) < side - 0.001f)
				continue;
			if (to.magnitude < bestD)
			{
				bestD = to.magnitude;
				best = o;
			}
		}
		return best;
	}

	/// <summary>A ship within boarding reach that the player may fight hand to hand: not ours, not struck, not a cargo hulk.</summary>
	public static Ship FindShipToFight(Ship s)
	{
		foreach (Ship o in Live())
			if (o != s && o.IsAlive() && o.party != s.party && o.party != eParty.whiteFlag
				&& Party.GetFriend(s.party) != o.party && !ShipData.IsCargo(o.manifest.typeID) && InReach(s, o))
				return o;
		return null;
	}

	/// <summary>An enemy with crew within boarding reach of s, which may start a fight itself.</summary>
	public static Ship FindShipToAIFight(Ship s)
	{
		foreach (Ship o in Live())
			if (o != s && o.IsAlive() && o.manifest.crew > 0 && AreEnemies(o.party, s.party) && InReach(s, o))
				return o;
		return null;
	}

	/// <summary>Instantiates the ship prefab "Ships/Ship_typeID" at pos, heading degrees round y.</summary>
	public static Ship SpawnShip(int typeID, Vector3 pos, float heading)
	{
		GameObject prefab = Resources.Load("Ships/Ship_" + typeID) as GameObject;
		if (!prefab)
			throw new System.InvalidOperationException("ShipsManager.SpawnShip: no prefab Ships/Ship_" + typeID);
		GameObject go = (GameObject)Object.Instantiate(prefab, pos, Quaternion.Euler(0, heading, 0));
		Ship s = (Ship)go.GetComponent(typeof(Ship));
		if (!s)
			throw new System.InvalidOperationException("ShipsManager.SpawnShip: prefab Ships/Ship_" + typeID + " carries no Ship");
		return s;
	}
}
