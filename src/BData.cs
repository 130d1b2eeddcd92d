/*
 * Static tables and rules for town buildings: build and upgrade prices scaled by area or a flat
 * discount, prerequisites, upgrade caps and weekly output. Process is the weekly tick: it counts
 * whole seven-day periods since a building's b_day, moves b_day forward and puts goods into this
 * base's warehouse hold or gives gold to the player. Construct, Upgrade and Demolish change a
 * Manifest in place, and warehouse capacity grows by 2000 with each level.
 */
using UnityEngine;

[System.Serializable]
public class BData : MonoBehaviour
{
    [System.NonSerialized]
	public static int[] bPrice = new int[] {100, 150, 200, 150, 200, 250, 300, 200, 400, 500, 600, 220, 500};

	[System.NonSerialized]
	public static int[] uPrice = new int[] {100, 100, 150, 100, 150, 200, 300, 300, 400, 500, 600, 170, 500};

	[System.NonSerialized]
	public static eBuilding[] prevRequired = new eBuilding[] {eBuilding.num, eBuilding.Warehouse, eBuilding.Shipyard, eBuilding.Warehouse, eBuilding.Farm, eBuilding.Warehouse, eBuilding.Rummaker, eBuilding.Warehouse, eBuilding.Warehouse, eBuilding.Warehouse, eBuilding.Warehouse, eBuilding.Shipyard, eBuilding.Warehouse, eBuilding.num};

	/// <summary>
	/// Scales prices by area, +25% per area step: area 2 gives 1 + 0.5 = 1.5.
	/// </summary>
	public static float CostMul()
	{
		return 1 + Player.area * 0.25f;
	}

	/// <summary>
	/// With upgrade 14 the price is a flat 75% that ignores area. Otherwise it is scaled by
	/// CostMul: bPrice 150 in area 2 gives 225.
	/// </summary>
	public static int BCost(eBuilding id)
	{
		return Player.upgrade.Has(14) ? (int)(bPrice[(int)id] * 0.75f) : (int)(bPrice[(int)id] * CostMul());
	}

	/// <summary>
	/// Each level past 1 adds 80% of the base price before the same discount or area scaling. For
	/// uPrice 100 at level 3: 100 * 2.6 = 260, or 195 with upgrade 14.
	/// </summary>
	public static int UCost(eBuilding id, int l)
	{
		var c = (int)(uPrice[(int)id] * (1 + (l-1) * 0.8f));
		return Player.upgrade.Has(14) ? (int)(c * 0.75f) : (int)(c * CostMul());
	}

	public static string GetName(eBuilding type)
	{
		// Any type without a case, such as num, gives an empty name.
		string n = string.Empty;
		switch (type)
		{
		case eBuilding.Warehouse: n = Trl.Get("tWarehouse"); break;
		case eBuilding.Lumbermill: n = Trl.Get("tLumbermill"); break;
		case eBuilding.Rummaker: n = Trl.Get("tRummaker"); break;
		case eBuilding.Sailmaker: n = Trl.Get("tSailmaker"); break;
		case eBuilding.Farm: n = Trl.Get("tFarm"); break;
		case eBuilding.Tavern: n = Trl.Get("tTavern"); break;
		case eBuilding.Shipyard: n = Trl.Get("tShipyard"); break;
		case eBuilding.Shop: n = Trl.Get("tShop"); break;
		case eBuilding.Church: n = Trl.Get("tChurch"); break;
		case eBuilding.Brothel: n = Trl.Get("tBrothel"); break;
		case eBuilding.Casino: n = Trl.Get("tCasino"); break;
		case eBuilding.Forge: n = Trl.Get("tForge"); break;
		case eBuilding.Fort: n = Trl.Get("tFort"); break;
		}
		return n;
	}

	public static eBuilding PrevRequired(eBuilding id)
	{
		// Ids past the end of the table map to num, so they have no prerequisite.
		return id < (eBuilding)prevRequired.Length ? prevRequired[(int)id] : eBuilding.num;
	}
	
	public static bool CanUpgrade(eBuilding id, int l)
	{
		// The level must stay below the cap: 6 with upgrade 27, else 5 with upgrade 23, else 3.
		return Player.upgrade.Has(27) ? l < 6 : (Player.upgrade.Has(23) ? l < 5 : l < 3);
	}

	public static void Upgrade(Manifest m)
	{
		m.b_level++;
		
		// Each warehouse level adds 2000 to its hold's capacity, matching the 2000 a new warehouse
		// starts with.
		if (m.typeID == (int)eBuilding.Warehouse)
			m.hold.ExpandBy(2000);
	}

	public static Manifest Construct(eBuilding id)
	{
		var m = new Manifest();
		m.Init(eManifest.building, (int)id);
		m.b_level = 1;
		// b_day is the start of the current production week that Process and Progress measure
		// from.
		m.b_day = Player.day;
		if (m.typeID == (int)eBuilding.Warehouse)
		{
			m.hold.Init(2000);
			m.hold.Clear();
		}
		return m;
	}

	public static void Demolish(Manifest m)
	{
		// A level of 0 with area -1 marks the manifest as removed.
		m.b_level = 0;
		m.area = -1;
	}

	public static int Production(eBuilding type)
	{
		// Base weekly output, in cargo units or gold. Types without a case yield 1.
		var c = 1;
		switch (type)
		{
		case eBuilding.Lumbermill: c = 2; break;
		case eBuilding.Rummaker: c = 2; break;
		case eBuilding.Sailmaker: c = 2; break;
		case eBuilding.Farm: c = 2; break;
		case eBuilding.Tavern: c = 10; break;
		case eBuilding.Shop: c = 5; break;
		case eBuilding.Church: c = 3; break;
		case eBuilding.Brothel: c = 12; break;
		case eBuilding.Casino: c = 15; break;
		case eBuilding.Forge: c = 50; break;
		}
		return c;
	}

	public static int Production(Manifest m)
	{
		// Output grows 50% per level: level 1 gives the base, and a level 3 Tavern gives 10 * 2.0
		// = 20.
		return (int)(BData.Production((eBuilding)m.typeID) * (0.5f + m.b_level * 0.5f));
	}

	/// <summary>
	/// Returns this building's Production only for its listed pairing of building and type, else 0.
	/// </summary>
	public static int ProdAmountOfType(Manifest m, int type)
	{
		if (m.typeID == (int)eBuilding.Lumbermill && type == (int)eCargo.wood)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Farm && type == (int)eCargo.cotton)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Sailmaker && type == (int)eCargo.sailCloth)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Rummaker && type == (int)eCargo.rum)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Tavern && type == (int)eBuilding.Warehouse)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Church && type == (int)eBuilding.Warehouse)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Shop && type == (int)eBuilding.Warehouse)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Brothel && type == (int)eBuilding.Warehouse)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Casino && type == (int)eBuilding.Warehouse)
			return BData.Production(m);
		else if (m.typeID == (int)eBuilding.Forge && type == (int)eCargo.ball)
			return BData.Production(m);
		return 0;		
	}

	public static int Progress(Manifest m)
	{
		// Percent of the current seven-day cycle that has passed: 3 days in gives 300 / 7 = 42.
		return 100 * (Player.day - m.b_day) / 7;
	}

	public static Manifest Process(Manifest m)
	{
		// Skip Warehouse | Shipyard | Fort
		if (m.typeID == (int)eBuilding.Warehouse || m.typeID == (int)eBuilding.Shipyard || m.typeID == (int)eBuilding.Fort)
			return null;

		// Pulls a b_day that is ahead of the current day back to today, so the week count below
		// cannot go negative.
		if (m.b_day > Player.day)
			m.b_day = Player.day;

		var day = 7;
		var c = (Player.day - m.b_day) / day; // Number of 7 days passed
		if (c >= 1)
		{
			// Only whole weeks are consumed, so leftover days carry over: day 20 with b_day 5
			// gives c = 2 and b_day 19.
			m.b_day += day * c;
			// c changes from weeks into units: 2 weeks at Production 20 gives 40.
			c *= Production(m);

			var hall = Player.GetWarehouseManifestInThisBase();
			if (hall == null)
				UnityEngine.Debug.LogError("Warehouse not found in area: " + Player.area);
			else
			{
				switch (m.typeID)
				{
				case (int)eBuilding.Lumbermill: hall.hold.Add(eCargo.wood, c); break;
				case (int)eBuilding.Rummaker: hall.hold.Add(eCargo.rum, c); break;
				case (int)eBuilding.Sailmaker: hall.hold.Add(eCargo.sailCloth, c); break;
				case (int)eBuilding.Farm: hall.hold.Add(eCargo.cotton, c); break;
				case (int)eBuilding.Tavern:
				case (int)eBuilding.Shop:
				case (int)eBuilding.Church:
				case (int)eBuilding.Brothel:
				case (int)eBuilding.Casino:
					Player.AddGold(c);
					break;
				case (int)eBuilding.Forge:
					// A fort in the forge's area halves its cannonball output, and integer
					// division rounds down.
					if (Player.GetFortLevel(m.area) > 0) c /= 2;
					hall.hold.Add(eCargo.ball, c);
					break;
				}
				
				// The manifest is returned only when output was delivered. If no warehouse is
				// found, b_day has still moved forward and that output is lost.
				return m;
			}
		}
		return null;
	}

	public static int GetShipyardRecycleCargoCount(Manifest m, eCargo item, int count)
	{
		if ( m.type != eManifest.building
			|| m.typeID != (int)eBuilding.Shipyard
			|| m.b_level < 2 )
			return count;

		// Shipyards at level 2 and up return (9 + level) tenths of the cargo. Level 3 with 30
		// units gives 36, an extra 6.
		var extra = (count * (9 + m.b_level) / 10) - count;
		// The bonus is at least level - 1, so level 3 recycling 5 units gives 7 rather than 6.
		if (extra < m.b_level - 1) extra = m.b_level - 1;

		return count + extra;
	}
}
