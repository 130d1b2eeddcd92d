/*
 * The static constructor runs when any member is first touched. It reads the text asset line by
 * line, fills tier from a "tier" line, and otherwise builds one ShipDataElement per line, stored
 * by id in a dictionary and in file order in a list. File order matters, because GetIDByType, and
 * through it the window columns, takes the first regular ship of each class. Most getters
 * dereference Get directly, so they expect a known id. The tier of a record's class drives the
 * rename price, ram damage, upgrade price and rank limits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The ship table, loaded once from Resources/Data/ShipData.txt: stats per ship type id (type × 100 +
/// variant) and the tier of each eShipType. Hull, sail, crew and cargo grow with the manifest's
/// upgrades.
/// </summary>
public static class ShipData
{
	public static int[] tier = new int[(int)eShipType.num];
	public static string sailText = string.Empty;
	public static string hullText = string.Empty;
	public static string crewText = string.Empty;
	public static string cannonText = string.Empty;
	public static string cargoText = string.Empty;

	private static Dictionary<int, ShipDataElement> ships = new Dictionary<int, ShipDataElement>();
	private static List<ShipDataElement> list = new List<ShipDataElement>();

	static ShipData()
	{
		TextAsset data = Resources.Load("Data/ShipData") as TextAsset;
		foreach (string raw in data.text.Split('\n'))
		{
			string line = raw.Trim();
			// Trim also strips the '\r' that CRLF files leave before each '\n'.
			if (line.Length == 0 || line[0] == '#') continue;
			// A null separator splits on any whitespace, and RemoveEmptyEntries lets columns be
			// padded with several spaces.
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w[0] == "tier")
			{
				// The i-th value becomes the tier of the eShipType whose value is i-1, and values
				// beyond eShipType.num are ignored.
				for (int i = 1; i < w.Length && i <= tier.Length; i++) tier[i - 1] = int.Parse(w[i]);
				continue;
			}
			ShipDataElement e = new ShipDataElement();
			e.id = int.Parse(w[0]);
			e.type = (eShipType)Enum.Parse(typeof(eShipType), w[1]);
			// Purpose letters are c for cargo, v for civil and m for military; any other letter
			// means premium.
			e.purpose = w[2] == "c" ? eShipPurpose.cargo : w[2] == "v" ? eShipPurpose.civil : w[2] == "m" ? eShipPurpose.military : eShipPurpose.premium;
			e.hull = int.Parse(w[3]);
			e.sail = int.Parse(w[4]);
			e.crew = int.Parse(w[5]);
			e.minCrew = int.Parse(w[6]);
			e.maintanenceCrew = int.Parse(w[7]);
			e.cargo = int.Parse(w[8]);
			// Columns 9 to 12 hold the gun counts per battery, in ShipDataElement's order of
			// right, left, front and back.
			for (int b = 0; b < 4; b++) e.guns[b] = int.Parse(w[9 + b]);
			// Invariant culture makes "1.5" parse the same under a locale that uses a decimal
			// comma.
			e.speed = new Vector3(F(w[13]), F(w[14]), F(w[15]));
			e.steamSpeed = F(w[16]);
			e.deadAngle = F(w[17]);
			e.portFee = int.Parse(w[18]);
			e.buildPrice = int.Parse(w[19]);
			// A "-" means no built-in upgrades; otherwise the column is a comma list of eUpgrade
			// names with no spaces, since whitespace already split the columns.
			if (w[20] != "-")
				foreach (string u in w[20].Split(','))
					e.upgrades[(int)Enum.Parse(typeof(eUpgrade), u)] = true;
			e.name = "ShipData_" + e.id;
			// With a duplicate id, the later line wins in the dictionary, but both records stay in
			// list.
			ships[e.id] = e;
			list.Add(e);
		}

		// Columns of the ship types window, one line per class from sloop on, taken from the class's
		// first regular ship.
		for (eShipType t = eShipType.sloop; t < eShipType.num; t++)
		{
			// GetIDByType gives -1 when a class has no regular ship, Get returns null for it, and
			// the element's Object bool test then writes "-".
			ShipDataElement e = Get(GetIDByType(t));
			sailText += (e ? "" + e.sail : "-") + "\n";
			hullText += (e ? "" + e.hull : "-") + "\n";
			crewText += (e ? "" + e.crew : "-") + "\n";
			cannonText += (e ? "" + e.GetTotalGunsCount(true, true) : "-") + "\n";
			cargoText += (e ? "" + e.cargo : "-") + "\n";
		}
	}

	private static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Null for an unknown id.
	/// </summary>
	public static ShipDataElement Get(int typeID)
	{
		ShipDataElement e;
		return ships.TryGetValue(typeID, out e) ? e : null;
	}

	private static int Tier(int typeID)
	{
		return tier[(int)Get(typeID).type];
	}

	private static int Percent(Manifest m, int baseValue, int up1, float mul1, int up2, float mul2)
	{
		float mul = 1;
		if (m.upgrade != null && m.upgrade.Has(up1)) mul += mul1;
		if (m.upgrade != null && m.upgrade.Has(up2)) mul += mul2;
		// The upgrade bonuses add together: a hull of 200 with both hp1 and hp2 becomes 200 × (1 +
		// 0.25 + 0.5) = 350.
		return Mathf.RoundToInt(baseValue * mul);
	}

	public static int GetHull(Manifest m)
	{
		return Percent(m, Get(m.typeID).hull, (int)eUpgrade.hp1, 0.25f, (int)eUpgrade.hp2, 0.5f);
	}

	public static int GetSail(Manifest m)
	{
		return Percent(m, Get(m.typeID).sail, (int)eUpgrade.sail1, 0.1f, (int)eUpgrade.sail2, 0.2f);
	}

	public static int GetCrew(Manifest m)
	{
		return Percent(m, Get(m.typeID).crew, (int)eUpgrade.crew1, 0.1f, (int)eUpgrade.crew2, 0.25f);
	}

	public static int GetCargoSize(Manifest m)
	{
		return Percent(m, Get(m.typeID).cargo, (int)eUpgrade.cargo1, 0.2f, (int)eUpgrade.cargo2, 0.5f);
	}

	public static int GetMinCrew(int typeID)
	{
		return Get(typeID).minCrew;
	}

	public static int GetMaintanenceCrew(int typeID)
	{
		return Get(typeID).maintanenceCrew;
	}

	public static bool IsCargo(int typeID)
	{
		return Get(typeID).type == eShipType.cargo;
	}

	/// <summary>
	/// Warships, including the premium ones.
	/// </summary>
	public static bool IsMilitary(int typeID)
	{
		eShipPurpose p = Get(typeID).purpose;
		return p == eShipPurpose.military || p == eShipPurpose.premium;
	}

	public static Vector3 GetSpeed(int typeID)
	{
		return Get(typeID).speed;
	}

	public static int GetPortFee(int typeID)
	{
		return Get(typeID).portFee;
	}

	public static int GetRenamePrice(int typeID)
	{
		// Max keeps a tier-0 class at 10; tier 3 costs 30.
		return 10 * Mathf.Max(1, Tier(typeID));
	}

	public static float GetRamDamage(int typeID)
	{
		// For example, tier 2 gives 0.5 + 0.5 = 1.0.
		return 0.5f + 0.25f * Tier(typeID);
	}

	public static float GetUpgradePriceMul(int typeID)
	{
		return 1 + 0.5f * Tier(typeID);
	}

	public static int GetShipMinRank(Manifest m)
	{
		// Integer division: a military tier-5 ship needs rank 2, and non-military ships need none.
		return IsMilitary(m.typeID) ? Tier(m.typeID) / 2 : 0;
	}

	public static int GetShipMaxRank(Manifest m)
	{
		// Tier 5 gives (5 + 1) / 2 = 3, and tier 0 gives 0.
		return (Tier(m.typeID) + 1) / 2;
	}

	public static int GetMaxTier()
	{
		int max = 0;
		foreach (int t in tier) max = Mathf.Max(max, t);
		return max;
	}

	public static string GetClassName(eShipType type)
	{
		return Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), type));
	}

	public static string GetTypeName(int typeID)
	{
		ShipDataElement e = Get(typeID);
		return e ? GetClassName(e.type) : string.Empty;
	}

	/// <summary>
	/// First regular (not premium) ship of the class; -1 if none.
	/// </summary>
	public static int GetIDByType(eShipType type)
	{
		foreach (ShipDataElement e in list)
			if (e.type == type && e.purpose != eShipPurpose.premium) return e.id;
		return -1;
	}

	/// <summary>
	/// Each second map opens one tier more: maps 0-1 tier 1, 2-3 tier 2, ...
	/// </summary>
	private static int RandomShip(eShipPurpose purpose, int maxMap)
	{
		// For example, maxMap 5 allows up to tier 1 + 2 = 3, capped at the highest tier in the
		// table.
		int maxTier = Mathf.Min(GetMaxTier(), 1 + maxMap / 2);
		List<int> ids = new List<int>();
		foreach (ShipDataElement e in list)
			if (e.purpose == purpose && tier[(int)e.type] <= maxTier) ids.Add(e.id);
		// At least one ship of the purpose must fit the tier limit; with an empty list, Range(0,
		// 0) returns 0 and ids[0] throws.
		return ids[UnityEngine.Random.Range(0, ids.Count)];
	}

	public static int GetCivilShip(int maxMap)
	{
		return RandomShip(eShipPurpose.civil, maxMap);
	}

	public static int GetMilitaryShip(int maxMap)
	{
		return RandomShip(eShipPurpose.military, maxMap);
	}

	/// <summary>
	/// A warship of the class picked by rand; a class without warships gives its other regular ships.
	/// </summary>
	public static int GetMilitaryShipByType(eShipType type, int rand)
	{
		List<int> ids = new List<int>();
		foreach (ShipDataElement e in list)
			if (e.type == type && e.purpose == eShipPurpose.military) ids.Add(e.id);
		if (ids.Count == 0)
			foreach (ShipDataElement e in list)
				if (e.type == type && e.purpose != eShipPurpose.premium) ids.Add(e.id);
		// Abs keeps a negative rand in range: with rand -7 and 3 ships, -7 % 3 = -1, which picks
		// index 1. A class with no regular ships makes Count 0, and the modulo throws.
		return ids[Mathf.Abs(rand % ids.Count)];
	}
}
