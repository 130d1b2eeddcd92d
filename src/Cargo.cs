/*
 * Static cargo tables and pricing rules: per-cargo arrays indexed by the eCargo value hold weight,
 * buy, sell, smuggler and stock figures, and the methods combine them with the player's location,
 * upgrades and the day counter. BuyPrice and SellPrice both read the current town through
 * Map.GetLocation, and SellPrice calls BuyPrice to cap its result. Icon materials are loaded
 * lazily on the first GetIcon call and then reused.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Cargo
{
	// Entries 14-20 (gunpowder..jewelry) repeat those of spices, rum, cotton, spices, tobacco, sugar and
	// tobacco in every table below; the last entry stands at eCargo.num.
	[System.NonSerialized]
	public static int[] weight = new int[]
	{
		1, 
		1, 
		1, 
		1, 
		50, 
		40, 
		40, 
		30, 
		30, 
		30, 
		60, 
		50, 
		50, 
		40, 
		50, 30, 60, 50, 40, 50, 40, 
		1
	};

	[System.NonSerialized]
	public static int[] priceBcheap = new int[]
	{
		1, 
		1, 
		2, 
		4, 
		8, 
		7, 
		7, 
		10, 
		11, 
		12, 
		13, 
		14, 
		20, 
		21, 
		20, 12, 13, 20, 21, 14, 21, 
		1
	};

	/// <summary>
	/// Base buy price; BuyPrice starts from it and SellPriceJob adds 2 to it.
	/// </summary>
	[System.NonSerialized]
	public static int[] priceB = new int[]
	{
		1, 
		1, 
		2, 
		4, 
		10, 
		10, 
		12, 
		18, 
		19, 
		20, 
		21, 
		22, 
		31, 
		33, 
		31, 20, 21, 31, 33, 22, 33, 
		1
	};

	/// <summary>
	/// Base sell price read by SellPrice; priceSexp replaces it in a town whose expensive cargo
	/// matches.
	/// </summary>
	[System.NonSerialized]
	public static int[] priceS = new int[]
	{
		1, 
		1, 
		1, 
		1, 
		4, 
		6, 
		7, 
		9, 
		10, 
		11, 
		12, 
		13, 
		21, 
		22, 
		21, 11, 12, 21, 22, 13, 22, 
		1
	};

	[System.NonSerialized]
	public static int[] priceSexp = new int[]
	{
		1, 
		1, 
		1, 
		1, 
		10, 
		9, 
		9, 
		13, 
		14, 
		15, 
		15, 
		16, 
		24, 
		25, 
		24, 15, 15, 24, 25, 16, 25, 
		1
	};

	[System.NonSerialized]
	public static int[] priceSmug = new int[]
	{
		1, 
		1, 
		1, 
		1, 
		16, 
		12, 
		14, 
		20, 
		22, 
		24, 
		27, 
		29, 
		36, 
		38, 
		36, 24, 27, 36, 38, 29, 38, 
		1
	};

	[System.NonSerialized]
	public static int[] shopCount = new int[]
	{
		1500, 
		800, 
		1000, 
		500, 
		30, 
		60, 
		60, 
		25, 
		30, 
		45, 
		60, 
		50, 
		40, 
		30, 
		40, 45, 60, 40, 30, 50, 30, 
		1
	};

	[System.NonSerialized]
	public static int hullRepairPrice = 2;

	[System.NonSerialized]
	public static int sailRepairPrice = 2;

	[System.NonSerialized]
	public static int cannonMountPrice = 10;

	[System.NonSerialized]
	public static eCargo firstPriceChangeCargo = eCargo.barrelTrap;

	[System.NonSerialized]
	public static int numPriceChangeCargo = 7;

	[System.NonSerialized]
	private static Material[] icon;

	/// <summary>
	/// Added by BuyPrice, SellPrice and SellPriceSmuggler for the cargo GetEventExpensiveCargo
	/// picks; SellPriceJob adds 5 instead.
	/// </summary>
	[System.NonSerialized]
	private static int eventPriceRaise = 11;

	public static int GetWeight (eCargo type, int num)
	{
		return weight [(int)type] * num;
	}

	public static Material GetIcon (eCargo type)
	{
		if (icon == null) {
			// The icons are loaded and cached once; eCargo.num has no icon slot.
			icon = new Material[(int)eCargo.num];
			for (eCargo c = eCargo.ball; c < eCargo.num; c++)
				icon [(int)c] = Resources.Load ("cargo/" + c) as Material;
		}
		return icon [(int)type];
	}

	public static eCargo GetRandomCivilCargo ()
	{
		int r = UnityEngine.Random.Range (0, 100);
		// Splits 0..99 into bands: 0-2 cloth, 3-5 spices, 6-20 tools, 21-35 jewelry, and 36-99 a
		// uniform pick from barrelRum through jewelry, since the int Range excludes its upper
		// bound and needs the +1.
		return (r >= 3) ? ((r >= 6) ? ((r >= 21) ? ((r >= 36) ? ((eCargo)UnityEngine.Random.Range ((int)eCargo.barrelRum, (int)eCargo.jewelry + 1)) : eCargo.jewelry) : eCargo.tools) : eCargo.spices) : eCargo.cloth;
	}

	public static int BuyPrice (eCargo type)
	{
		Location l = Map.GetLocation (Player.area);
		int r = priceB [(int)type];
		if (GetEventExpensiveCargo () == type)
			r += eventPriceRaise;
		// Indices 0-3 receive only the event raise; town markets and the upgrade apply from index
		// 4 up.
		if ((int)type > 3) {
			if (l && l.type == eLoc.town && l.GetExpensiveCargo () == type) {
				r += 5;
			} else if (l && l.type == eLoc.town && l.GetCheapCargo () == type) {
				// The cheap price replaces the whole value, dropping the event raise added above,
				// so it is added again. Example: index 4 in its cheap town gives 8, or 7 with
				// upgrade 11.
				r = priceBcheap [(int)type];
				if (GetEventExpensiveCargo () == type)
					r += eventPriceRaise;
			}
			if (Player.upgrade.Has (11))
				r--;
		}
		return r;
	}

	public static int SellPrice (int type)
	{
		Location l = Map.GetLocation (Player.area);
		int r = priceS [type];
		if ((int)GetEventExpensiveCargo () == type)
			r += eventPriceRaise;
		if (type > 3) {
			if (l && l.type == eLoc.town && (int)l.GetExpensiveCargo () == type) {
				// Same replacement as in BuyPrice, so the event raise is re-added.
				r = priceSexp [type];
				if ((int)GetEventExpensiveCargo () == type)
					r += eventPriceRaise;
			} else if (l && l.type == eLoc.town && (int)l.GetCheapCargo () == type) {
				r -= 5;
			}
			if (Player.upgrade.Has (12) && r > 5)
				r++;
			if (Player.IsNobleMerchant () && r > 5)
				r++;
		}
		// Capping at the buy price keeps selling from ever paying more than buying the same cargo
		// here. Example: index 4 in its cheap town gives 4 - 5 = -1, then the floor below raises
		// it to 1.
		int buyPrice = BuyPrice ((eCargo)type);
		if (buyPrice < r)
			r = buyPrice;
		if (r < 1)
			r = 1;
		return r;
	}

	// ceny cenne i tanie w obozie pirackim tak samo licz¹
	public static int SellPriceSmuggler (int type)
	{
		float r = priceSmug [type] * Player.SmugglerPriceMul ();
		if ((int)GetEventExpensiveCargo () == type)
			r += eventPriceRaise;
		// The float product is truncated toward zero, so fractional prices round down.
		return (int)r;
	}

	public static bool IsExpensive (int type)
	{
		Location l = Map.GetLocation (Player.area);
		return l && l.type == eLoc.town && (int)l.GetExpensiveCargo () == type;
	}

	public static bool IsCheap (int type)
	{
		Location l = Map.GetLocation (Player.area);
		return l && l.type == eLoc.town && (int)l.GetCheapCargo () == type;
	}

	// tak samo licz¹ ceny zakupu u mieszczan jak i parti
	// o 2 w¿yej
	public static int SellPriceJob (int type)
	{
		int r = priceB [type] + 2;
		if ((int)GetEventExpensiveCargo () == type)
			r += 5;
		return r;
	}

	public static string GetName (eCargo type)
	{
		return Trl.Get ("tCargo_" + type);
	}

	public static string GetDescription (eCargo type)
	{
		return Trl.Get ("tCargoD_" + type);
	}

	public static eCargo GetSmugglerCargo (int area)
	{
		int r = area % 8;
		// Remainder 0-1 gives cloth, 2-3 spices, 4 tea, 5 tobacco, 6 gunpowder, 7 chocolate; area
		// 13 gives 5, tobacco. A negative area yields a negative remainder and lands on cloth.
		return (r <= 1) ? eCargo.cloth : ((r <= 3) ? eCargo.spices : ((r == 4) ? eCargo.tea : ((r == 5) ? eCargo.tobacco : ((r == 6) ? eCargo.gunpowder : eCargo.chocolate))));
	}

	public static eCargo GetEventExpensiveCargo ()
	{
		// Rotates every 30 days through indices 4 to 13. Example: day 65 gives 65/30 = 2, so 3 + 2
		// + 1 = 6.
		return (eCargo)(3 + (Player.day / 30) % 10 + 1);
	}
}
